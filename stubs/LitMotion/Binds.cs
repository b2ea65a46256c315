// Stand-in for LitMotion.Extensions: binds that write a motion's value into TextMeshPro characters and RectTransforms.
using TMPro;
using UnityEngine;

namespace LitMotion.Extensions
{
    public static class LitMotionBindExtensions
    {
        private delegate void CharSetter<T>(ref TMP_CharacterInfo character, T value);

        /// <summary>
        /// These binds only write fields of the character's textInfo entry; LitMotion instead
        /// applies the values to the text's mesh vertices through its own animator.
        /// </summary>
        public static MotionHandle BindToTMPCharColor(this MotionBuilder<Color> builder, TMP_Text text, int charIndex) =>
            BindToChar(builder, text, charIndex, (ref TMP_CharacterInfo c, Color value) => c.color = value);

        public static MotionHandle BindToTMPCharPosition(this MotionBuilder<Vector3> builder, TMP_Text text, int charIndex) =>
            BindToChar(builder, text, charIndex, (ref TMP_CharacterInfo c, Vector3 value) => c.offset = value);

        public static MotionHandle BindToTMPCharScale(this MotionBuilder<Vector3> builder, TMP_Text text, int charIndex) =>
            BindToChar(builder, text, charIndex, (ref TMP_CharacterInfo c, Vector3 value) => c.scale = value);

        public static MotionHandle BindToTMPCharEulerAngles(this MotionBuilder<Vector3> builder, TMP_Text text, int charIndex) =>
            BindToChar(builder, text, charIndex, (ref TMP_CharacterInfo c, Vector3 value) => c.eulerAngles = value);

        public static MotionHandle BindToAnchoredPositionY(this MotionBuilder<float> builder, RectTransform transform) =>
            builder.Bind(y =>
            {
                Vector2 position = transform.anchoredPosition;
                position.y = y;
                transform.anchoredPosition = position;
            });

        /// <summary>A character past the text's current count is left alone.</summary>
        private static MotionHandle BindToChar<T>(MotionBuilder<T> builder, TMP_Text text, int charIndex, CharSetter<T> set) =>
            builder.Bind(value =>
            {
                TMP_TextInfo info = text.textInfo;
                if (charIndex < info.characterCount) set(ref info.characterInfo[charIndex], value);
            });
    }
}

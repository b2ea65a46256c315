// Stand-in for TextMeshPro (TMPro): a text component whose textInfo lists its characters for per-letter animation.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        private TMP_TextInfo _textInfo = new();

        public string text { get => m_text; set => m_text = value ?? ""; }

        /// <summary>Empty until the first ForceMeshUpdate, as the mesh is built lazily.</summary>
        public TMP_TextInfo textInfo => _textInfo;

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>Rebuilds textInfo from the text: one character per char, at rest and in the text's colour.</summary>
        public void ForceMeshUpdate()
        {
            string source = m_text ?? "";
            var characters = new TMP_CharacterInfo[source.Length];
            for (int i = 0; i < source.Length; i++)
                characters[i] = new TMP_CharacterInfo
                {
                    character = source[i], isVisible = !char.IsWhiteSpace(source[i]), color = color,
                    offset = Vector3.zero, scale = Vector3.one, eulerAngles = Vector3.zero
                };
            _textInfo = new TMP_TextInfo { characterCount = source.Length, characterInfo = characters };
        }
    }

    /// <summary>The concrete text component the prefabs use.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    /// <summary>offset, scale and eulerAngles stand in for the character's mesh vertices, which the real package's
    /// binds move; here they hold the character's displacement, size and tilt for the renderer to read.</summary>
    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public Color color;
        public Vector3 offset;
        public Vector3 scale;
        public Vector3 eulerAngles;
    }
}

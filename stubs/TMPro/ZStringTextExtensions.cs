// Stand-in for ZString's Unity-only TextMeshPro extensions: set a TMP_Text from a string builder or a format.
using TMPro;

namespace Cysharp.Text
{
    public static class TextMeshProExtensions
    {
        public static void SetText(this TMP_Text text, Utf16ValueStringBuilder stringBuilder) => text.SetText(stringBuilder.ToString());

        public static void SetTextFormat<T1>(this TMP_Text text, string format, T1 arg1) =>
            text.SetText(ZString.Format(format, arg1));

        public static void SetTextFormat<T1, T2>(this TMP_Text text, string format, T1 arg1, T2 arg2) =>
            text.SetText(ZString.Format(format, arg1, arg2));
    }
}

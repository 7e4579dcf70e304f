/*
 * Normalises line breaks in translated strings; null and empty strings come back unchanged.
 */
namespace TBWJapanese
{
    // 翻訳した文字列を、翻訳者が書いたとおりに表示されるよう整える。
    internal static class TextFix
    {
        internal static string Apply(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            // CRLF は LF に、翻訳シートに書かれた「\n」の 2 文字は改行にする。
            return text.Replace("\r\n", "\n").Replace("\\n", "\n");
        }
    }
}

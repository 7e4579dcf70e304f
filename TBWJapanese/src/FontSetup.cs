/*
 * Builds one Japanese TMP font asset on first use and appends it to the fallback list of each font
 * handed in, creating the list when the font has none; the asset is kept in a static field, so
 * every font gets the same one.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace TBWJapanese
{
    // ゲームのフォントに無い日本語の文字を、日本語フォントへのフォールバックで表示させる。
    internal static class FontSetup
    {
        static TMP_FontAsset _japanese;

        internal static void AddFallback(TMP_FontAsset font)
        {
            if (font == null) return;
            if (_japanese == null)
            {
                // Windows の日本語フォントを使うので、フォントファイルは同梱しない。
                _japanese = TMP_FontAsset.CreateFontAsset(Font.CreateDynamicFontFromOSFont(new[] { "Yu Gothic UI", "Meiryo", "MS Gothic" }, 36));
                Plugin.Trace("日本語フォントを作成: " + _japanese.name);
            }
            if (font.fallbackFontAssetTable == null) font.fallbackFontAssetTable = new List<TMP_FontAsset>();
            // The Contains check means several texts sharing one font add the fallback only once.
            if (!font.fallbackFontAssetTable.Contains(_japanese)) font.fallbackFontAssetTable.Add(_japanese);
        }
    }
}

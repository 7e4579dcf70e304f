/*
 * Translates UI strings at runtime and swaps them in just before TextMeshPro draws them. Load
 * reads three tables of string pairs from JSON files in the plugin data directory. A Harmony
 * prefix on the TMP_Text.text setter then sends each assigned string through UiText.Apply, which
 * tries an exact match, then regex rewrites, then substring replacements, and caches the result.
 * Apply passes text through unchanged until Load has filled at least one table. Separate postfixes
 * on AddChoice in two conversation canvas types rewrite the label of the choice just added, using
 * the small Labels table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace TBWJapanese
{
    // 実行時に表示される文字列を、表示の直前で日本語に置き換える。
    internal static class UiText
    {
        /// <summary>
        /// Whole-string lookup. A later duplicate key in the file overwrites an earlier one, and
        /// values are run through TextFix.Apply once at load time.
        /// </summary>
        static readonly Dictionary<string, string> Exact = new Dictionary<string, string>(StringComparer.Ordinal);
        /// <summary>
        /// Applied in file order, so each pattern sees the output of the ones before it.
        /// </summary>
        static readonly List<KeyValuePair<Regex, string>> Patterns = new List<KeyValuePair<Regex, string>>();
        static readonly List<KeyValuePair<string, string>> Replaces = new List<KeyValuePair<string, string>>();
        static readonly Dictionary<string, string> Cache = new Dictionary<string, string>(StringComparer.Ordinal);
        /// <summary>
        /// Cache is emptied completely at this size rather than trimmed. At 7999 entries a new
        /// string is stored (8000); the next new string clears the cache and is stored as its only
        /// entry.
        /// </summary>
        const int CacheLimit = 8000;
        /// <summary>
        /// True only when at least one table has entries, so empty or missing data files leave
        /// every string untouched.
        /// </summary>
        static bool _loaded;

        internal static void Load()
        {
            LoadExact("ui_exact.json");
            LoadPatterns("ui_regex.json");
            LoadReplaces("ui_replace.json");
            _loaded = Exact.Count > 0 || Patterns.Count > 0 || Replaces.Count > 0;
            Plugin.Trace("UI テキスト: 完全一致 " + Exact.Count + " / 正規表現 " + Patterns.Count + " / 部分置換 " + Replaces.Count);
        }

        /// <summary>
        /// A missing or unparsable file yields an empty list, so one bad file does not stop the
        /// other tables from loading.
        /// </summary>
        static List<KeyValuePair<string, string>> ReadPairs(string fileName)
        {
            string path = Path.Combine(Plugin.DataDir, fileName);
            if (!File.Exists(path))
            {
                Plugin.Trace("UI テキストのファイルが無い: " + path);
                return new List<KeyValuePair<string, string>>();
            }
            try
            {
                return MiniJson.ParseStringPairs(File.ReadAllText(path, Encoding.UTF8));
            }
            catch (Exception e)
            {
                Plugin.Trace("UI テキストの読み込み失敗 " + fileName + ": " + e.Message);
                return new List<KeyValuePair<string, string>>();
            }
        }

        static void LoadExact(string fileName)
        {
            foreach (KeyValuePair<string, string> p in ReadPairs(fileName))
            {
                Exact[p.Key] = TextFix.Apply(p.Value);
            }
        }

        static void LoadPatterns(string fileName)
        {
            foreach (KeyValuePair<string, string> p in ReadPairs(fileName))
            {
                try
                {
                    // An invalid pattern is logged and skipped; the remaining patterns still load.
                    Patterns.Add(new KeyValuePair<Regex, string>(new Regex(p.Key, RegexOptions.CultureInvariant), TextFix.Apply(p.Value)));
                }
                catch (Exception e)
                {
                    Plugin.Trace("正規表現が不正: " + p.Key + " (" + e.Message + ")");
                }
            }
        }

        static void LoadReplaces(string fileName)
        {
            foreach (KeyValuePair<string, string> p in ReadPairs(fileName))
            {
                Replaces.Add(new KeyValuePair<string, string>(p.Key, TextFix.Apply(p.Value)));
            }
        }

        internal static string Apply(string text)
        {
            // Null and empty strings are returned as they are and never cached.
            if (!_loaded || string.IsNullOrEmpty(text)) return text;
            string cached;
            if (Cache.TryGetValue(text, out cached)) return cached;
            string result = Convert(text);
            // Cache size is checked before the new entry is added, so the count never goes above
            // CacheLimit.
            if (Cache.Count >= CacheLimit) Cache.Clear();
            Cache[text] = result;
            return result;
        }

        static string Convert(string text)
        {
            string done;
            // An exact hit returns at once and skips the regex and substring stages.
            if (Exact.TryGetValue(text, out done)) return done;
            string result = text;
            foreach (KeyValuePair<Regex, string> p in Patterns)
            {
                // An earlier rewrite can create or remove matches for later patterns.
                if (p.Key.Match(result).Success) result = p.Key.Replace(result, p.Value);
            }
            foreach (KeyValuePair<string, string> p in Replaces)
            {
                // Replacements chain. If one pair turns "A" into "B" and a later pair turns "B"
                // into "C", an "A" in the input ends up as "C".
                if (result.IndexOf(p.Key, StringComparison.Ordinal) >= 0)
                {
                    result = result.Replace(p.Key, p.Value);
                }
            }
            return result;
        }
    }

    // TMP_Text.text の setter で文字列を差し替えてから描画させる。
    internal static class UiTextPatches
    {
        /// <summary>
        /// The key includes its leading space. The value goes through TextFix.Apply each time it is
        /// used, not once in advance.
        /// </summary>
        internal static readonly Dictionary<string, string> Labels = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { " [move on]", " ［先へ進む］" },
        };

        internal static void Apply(Harmony harmony)
        {
            // AddChoice の後に呼ばれ、最後に足された選択肢のラベルだけを差し替える。
            PatchAddChoice(harmony, "Wizards.Dialog.ConversationCanvas");
            PatchAddChoice(harmony, "Wizards.Dialog.MidGameConversationCanvas");
            PatchTmpText(harmony);
        }

        static void PatchTmpText(Harmony harmony)
        {
            try
            {
                // Hooking the setter routes every assignment to TMP_Text.text through
                // TextSetterPrefix, whichever component makes it.
                MethodInfo setter = AccessTools.PropertySetter(typeof(TMP_Text), "text");
                if (setter == null)
                {
                    Plugin.Trace("TMP_Text.text の setter が見つからない");
                    return;
                }
                harmony.Patch(setter, prefix: new HarmonyMethod(AccessTools.Method(typeof(UiTextPatches), "TextSetterPrefix")));
                Plugin.Trace("TMP_Text.text をフック");
            }
            catch (Exception e)
            {
                Plugin.Trace("TMP_Text.text のフックで例外: " + e.Message);
            }
        }

        // 書き込まれる直前の文章を差し替える。
        static void TextSetterPrefix(ref string value)
        {
            // If Apply throws, the exception is swallowed and value keeps the game's original
            // string, so the assignment still happens.
            try
            {
                value = UiText.Apply(value);
            }
            catch { }
        }

        static void PatchAddChoice(Harmony harmony, string typeName)
        {
            try
            {
                // Types are looked up by name, so a missing type or method is only logged and that
                // hook is skipped.
                Type t = AccessTools.TypeByName(typeName);
                if (t == null)
                {
                    Plugin.Trace("型が見つからない: " + typeName);
                    return;
                }
                MethodInfo target = AccessTools.Method(t, "AddChoice");
                if (target == null)
                {
                    Plugin.Trace("AddChoice が見つからない: " + typeName);
                    return;
                }
                harmony.Patch(target, postfix: new HarmonyMethod(AccessTools.Method(typeof(UiTextPatches), "AddChoicePostfix")));
                Plugin.Trace("AddChoice をフック: " + typeName);
            }
            catch (Exception e)
            {
                Plugin.Trace("AddChoice フックで例外(" + typeName + "): " + e.Message);
            }
        }

        /// <summary>
        /// Reads the private currentChoices list by reflection and takes its last element, which
        /// assumes AddChoice appends the new choice to the end. It then gets that entry's myText
        /// field.
        /// </summary>
        static void AddChoicePostfix(object __instance)
        {
            try
            {
                Type t = __instance.GetType();
                var list = AccessTools.Field(t, "currentChoices")?.GetValue(__instance) as System.Collections.IList;
                if (list == null || list.Count == 0) return;
                object entry = list[list.Count - 1];
                if (entry == null) return;
                TMP_Text text = AccessTools.Field(entry.GetType(), "myText")?.GetValue(entry) as TMP_Text;
                if (text == null) return;
                string replaced = ReplaceLabels(text.text);
                // ReplaceLabels returns the same instance when no key is found, so the setter is
                // called only when something changed. That assignment also passes through the
                // setter prefix.
                if (!ReferenceEquals(replaced, text.text)) text.text = replaced;
            }
            catch (Exception e)
            {
                Plugin.Trace("選択肢ラベルの差し替えで例外: " + e.Message);
            }
        }

        internal static string ReplaceLabels(string text)
        {
            // Null and empty labels skip the lookup entirely.
            if (string.IsNullOrEmpty(text)) return text;
            foreach (KeyValuePair<string, string> p in Labels)
            {
                if (text.IndexOf(p.Key, StringComparison.Ordinal) >= 0)
                {
                    text = text.Replace(p.Key, TextFix.Apply(p.Value));
                }
            }
            return text;
        }
    }
}

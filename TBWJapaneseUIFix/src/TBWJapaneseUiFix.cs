/*
 * Translates game UI strings into Japanese through a function looked up at runtime in another
 * loaded assembly, and uses Harmony patch classes to pass strings through it before or after game
 * methods run. UiTranslator.Initialise must run first; until then Apply returns every input
 * unchanged. Apply tries the exact text, then a whitespace-normalised form, then its lowercase
 * form, then one fixed sentence, and turns fullwidth punctuation into ASCII on any hit. Prefix
 * patches rewrite ref arguments or instance fields in place, while the Postfix patches hand their
 * instance to Plugin.TranslateMapDetails. Several patches also log through Plugin and record
 * strings that came back unchanged.
 */
using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using TMPro;
using Wizards.SaveSystem;

namespace TBWJapanese.UIFix
{
    internal static class UiTranslator
    {
        /// <summary>
        /// Bound by Initialise and null before that, which turns Apply into a pass-through.
        /// </summary>
        private static Func<string, string>? apply;

        /// <summary>
        /// A missing assembly, type or method each leaves method null through the ?. chain, so all
        /// three cases end in the same MissingMethodException. The lookup accepts a public or
        /// non-public static Apply that takes one string.
        /// </summary>
        internal static void Initialise()
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(assembly => assembly.GetName().Name == "TBWJapanese")?
                .GetType("TBWJapanese.UiText", throwOnError: false);
            var method = type?.GetMethod("Apply", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
            if (method == null)
            {
                throw new MissingMethodException("TBWJapanese.UiText.Apply(string) was not found.");
            }

            apply = (Func<string, string>)Delegate.CreateDelegate(typeof(Func<string, string>), method);
        }

        /// <summary>
        /// A lookup counts as a hit when apply returns a string that differs ordinally from its
        /// input, so a translation identical to its source reads as a miss.
        /// </summary>
        internal static string Apply(string? text)
        {
            if (text == null || apply == null)
            {
                // Null input comes back as null; the ! only silences the nullable warning.
                return text!;
            }

            var translated = apply(text);
            if (!string.Equals(translated, text, StringComparison.Ordinal))
            {
                return SafePunctuation(translated);
            }

            // Example: "Fire!Again\r\n  now" collapses to "Fire!Again now", and the next replace
            // adds a space after the !, giving "Fire! Again now".
            var normalised = System.Text.RegularExpressions.Regex.Replace(
                text.Replace("\r\n", "\n"),
                @"\s+",
                " ").Trim();
            normalised = System.Text.RegularExpressions.Regex.Replace(
                normalised,
                @"(?<=[.!?])(?=[A-Za-z])",
                " ");
            // The retry runs only when normalising changed the text, so the same key is never
            // looked up twice.
            if (!string.Equals(normalised, text, StringComparison.Ordinal))
            {
                translated = apply(normalised);
                if (!string.Equals(translated, normalised, StringComparison.Ordinal))
                {
                    return SafePunctuation(translated);
                }
            }

            // ToLowerInvariant keeps the lookup key the same whatever the current culture.
            var lowercase = normalised.ToLowerInvariant();
            if (!string.Equals(lowercase, normalised, StringComparison.Ordinal))
            {
                translated = apply(lowercase);
                if (!string.Equals(translated, lowercase, StringComparison.Ordinal))
                {
                    return SafePunctuation(translated);
                }
            }

            // This sentence gets a fixed translation when no lookup matched. It is compared after
            // normalisation, so line breaks and extra spacing in the source still match.
            if (string.Equals(
                normalised,
                "Hits multiple targets. Costs 1 mana per target. To fire early, select an existing target again.",
                StringComparison.Ordinal))
            {
                return SafePunctuation("複数の対象に命中する。対象1体につきマナを1消費。1体だけを対象にする場合は、その対象をもう一度選ぶと発射できる。");
            }

            // The original text is returned rather than the normalised form, so untranslated
            // strings keep their layout.
            return text;
        }

        /// <summary>
        /// Runs only on translated output. Characters outside this list, such as 。 and 、, stay as
        /// they are.
        /// </summary>
        private static string SafePunctuation(string text)
        {
            // Map fullwidth punctuation to its ASCII equivalent.
            return text
                .Replace('？', '?')
                .Replace('！', '!')
                .Replace('：', ':')
                .Replace('；', ';')
                .Replace('＝', '=')
                .Replace('％', '%')
                .Replace('＆', '&')
                .Replace('＠', '@')
                .Replace('＃', '#')
                .Replace('＄', '$')
                .Replace('－', '-')
                .Replace('＋', '+')
                .Replace('＊', '*')
                .Replace('／', '/')
                .Replace('＼', '\\')
                .Replace('｜', '|')
                .Replace('＜', '<')
                .Replace('＞', '>')
                .Replace('（', '(')
                .Replace('）', ')');
        }
    }

    /// <summary>
    /// Harmony prefix that replaces the patched method's first argument with its translation before
    /// the original runs.
    /// </summary>
    internal static class SetTextPatch
    {
        public static void Prefix(ref string __0)
        {
            __0 = UiTranslator.Apply(__0);
        }
    }

    /// <summary>
    /// Same as SetTextPatch, but for the second argument (__1).
    /// </summary>
    internal static class CasualSpeechPatch
    {
        public static void Prefix(ref string __1)
        {
            __1 = UiTranslator.Apply(__1);
        }
    }

    /// <summary>
    /// Translates the first argument before the original method runs.
    /// </summary>
    internal static class MapDialogueBubblePatch
    {
        public static void Prefix(ref string __0)
        {
            __0 = UiTranslator.Apply(__0);
        }
    }

    /// <summary>
    /// Runs after the original method and passes the instance to Plugin.TranslateMapDetails.
    /// </summary>
    internal static class CreditsScrollerPatch
    {
        public static void Postfix(object __instance)
        {
            Plugin.TranslateMapDetails(__instance);
        }
    }

    /// <summary>
    /// Same as CreditsScrollerPatch, for another patched method.
    /// </summary>
    internal static class ChapterSelectPatch
    {
        public static void Postfix(object __instance)
        {
            Plugin.TranslateMapDetails(__instance);
        }
    }

    internal static class LevelHeaderPatch
    {
        /// <summary>
        /// Rewrites the name on the returned header. The ref lets the change reach the caller even
        /// if LevelHeader is a value type. Null or blank names are skipped.
        /// </summary>
        public static void Postfix(ref LevelHeader __result)
        {
            if (!string.IsNullOrWhiteSpace(__result.name))
            {
                __result.name = UiTranslator.Apply(__result.name);
            }
        }
    }

    internal static class InfoPanelPatch
    {
        /// <summary>
        /// The originals are kept before overwriting so LogPanel gets both versions. The third
        /// argument is translated but not logged.
        /// </summary>
        public static void Prefix(ref string __0, ref string __1, ref string __2)
        {
            var originalName = __0;
            var originalDescription = __1;
            __0 = UiTranslator.Apply(__0);
            __1 = UiTranslator.Apply(__1);
            __2 = UiTranslator.Apply(__2);
            Plugin.LogPanel(originalName, originalDescription, __0, __1);
        }
    }

    internal static class AbilityInfoPatch
    {
        public static void Prefix(object __instance)
        {
            TranslateField(__instance, "displayName");
            TranslateField(__instance, "description");
            TranslateField(__instance, "instructions");
        }

        /// <summary>
        /// Skips missing or non-string fields and writes back only when the text changed. A null
        /// value stays null and is not written.
        /// </summary>
        private static void TranslateField(object instance, string fieldName)
        {
            var field = AccessTools.Field(instance.GetType(), fieldName);
            if (field == null || field.FieldType != typeof(string))
            {
                return;
            }

            var value = (string)field.GetValue(instance);
            var translated = UiTranslator.Apply(value);
            if (!string.Equals(value, translated, StringComparison.Ordinal))
            {
                field.SetValue(instance, translated);
            }
        }
    }

    internal static class StatusItemPatch
    {
        public static void Prefix(ref string __0, ref string __1)
        {
            var originalName = __0;
            var originalDescription = __1;
            __0 = UiTranslator.Apply(__0);
            __1 = UiTranslator.Apply(__1);
            Plugin.LogPanel(originalName, originalDescription, __0, __1);
        }
    }

    internal static class WordByWordTextPatch
    {
        /// <summary>
        /// Prefers the string field eventualText and falls back to the TMP_Text in field text only
        /// when eventualText is null or empty. If eventualText is missing or not a string, nothing
        /// is done, not even the fallback.
        /// </summary>
        public static void Prefix(object __instance)
        {
            if (__instance == null)
            {
                return;
            }

            var type = __instance.GetType();
            var eventualField = AccessTools.Field(type, "eventualText");
            var textField = AccessTools.Field(type, "text");
            if (eventualField == null || eventualField.FieldType != typeof(string))
            {
                return;
            }

            var original = (string)eventualField.GetValue(__instance);
            if (!string.IsNullOrEmpty(original))
            {
                var translated = UiTranslator.Apply(original);
                eventualField.SetValue(__instance, translated);
                Plugin.LogWordByWord(original, translated);
                if (string.Equals(original, translated, StringComparison.Ordinal))
                {
                    Plugin.RecordUntranslated(original, "WordByWord");
                }
            }
            else if (textField?.GetValue(__instance) is TMP_Text text && text != null)
            {
                var originalText = text.text;
                var translated = UiTranslator.Apply(originalText);
                text.text = translated;
                Plugin.LogWordByWord(originalText, translated);
                if (string.Equals(originalText, translated, StringComparison.Ordinal))
                {
                    Plugin.RecordUntranslated(originalText, "WordByWord");
                }
            }
        }
    }

    internal static class TutorialBoxPatch
    {
        public static void Prefix(object __instance)
        {
            TranslateAndRecord(__instance, "TutorialBox");
        }

        /// <summary>
        /// Shared helper where kind prefixes the log lines and record keys. Example: kind
        /// "TutorialBox" with field "title" logs "TutorialBox/title: ..." and records under
        /// "TutorialBox/title". The title and content fields are handled independently, and missing
        /// or non-TMP_Text fields are skipped.
        /// </summary>
        internal static void TranslateAndRecord(object instance, string kind)
        {
            if (instance == null)
            {
                return;
            }

            var type = instance.GetType();
            foreach (var fieldName in new[] { "title", "content" })
            {
                if (AccessTools.Field(type, fieldName)?.GetValue(instance) is not TMP_Text text || text == null)
                {
                    continue;
                }

                var original = text.text;
                var translated = UiTranslator.Apply(original);
                // The text is assigned even when unchanged.
                text.text = translated;
                Plugin.LogWordByWord(kind + "/" + fieldName + ": " + original, kind + "/" + fieldName + ": " + translated);
                if (string.Equals(original, translated, StringComparison.Ordinal))
                {
                    Plugin.RecordUntranslated(original, kind + "/" + fieldName);
                }
            }
        }
    }

    internal static class MapItemDetailsPatch
    {
        /// <summary>
        /// Translates only when the first bool argument is true.
        /// </summary>
        public static void Postfix(object __instance, bool __0)
        {
            if (__0)
            {
                Plugin.TranslateMapDetails(__instance);
            }
        }
    }
}

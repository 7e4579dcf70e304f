/*
 * A second BepInEx plug-in whose Awake calls UiTranslator.Initialise and then patches twelve
 * methods by name through Hook, each with whichever of Prefix and Postfix its patch class defines;
 * a target that cannot be found or patched is logged and skipped. It also holds helpers for the
 * patch classes: log lines for translated texts, and RecordUntranslated, which appends the texts
 * it is given to untranslated.txt beside the DLL. A set seeded from that file makes each text go
 * in only once, across runs as well as within one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace TBWJapanese.UIFix
{
    /// <summary>
    /// Loaded after TBWJapanese, whose table it translates through; hooks the game's UI that the
    /// TMP_Text.text hook alone misses.
    /// </summary>
    [BepInPlugin("tbw.japanese.uifix", "TBWJapaneseUIFix", "1.0.0")]
    [BepInDependency("tbw.japanese")]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Resolved once, when the class is first used; the '!' only silences the nullable warning,
        /// since GetDirectoryName can return null.
        /// </summary>
        private static readonly string UntranslatedPath = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location)!, "untranslated.txt");
        private static ManualLogSource? log;
        /// <summary>
        /// Stays null until the first RecordUntranslated call fills it from the file.
        /// </summary>
        private static HashSet<string>? recorded;

        private void Awake()
        {
            log = Logger;
            UiTranslator.Initialise();
            var harmony = new Harmony("tbw.japanese.uifix");
            // SetText has several overloads, so the string-only parameter list picks the
            // one-argument form; the other targets pass no list and are looked up by name alone.
            Hook(harmony, "TMPro.TMP_Text", "SetText", typeof(SetTextPatch), new[] { typeof(string) });
            Hook(harmony, "Wizards.Dialog.CasualSpeech", "Say", typeof(CasualSpeechPatch));
            Hook(harmony, "Wizards.UI.MapDialogueBubble", "Show", typeof(MapDialogueBubblePatch));
            Hook(harmony, "Wizards.UI.CreditsScroller", "OnEnable", typeof(CreditsScrollerPatch));
            Hook(harmony, "Wizards.UI.ChapterSelect", "Refresh", typeof(ChapterSelectPatch));
            Hook(harmony, "Wizards.SaveSystem.SaveSlot", "GetLevelHeader", typeof(LevelHeaderPatch));
            Hook(harmony, "Wizards.UI.InfoPanel", "Show", typeof(InfoPanelPatch));
            Hook(harmony, "Wizards.UI.AbilityInfo", "Refresh", typeof(AbilityInfoPatch));
            Hook(harmony, "Wizards.UI.StatusItem", "Setup", typeof(StatusItemPatch));
            Hook(harmony, "Wizards.UI.WordByWordText", "StartTyping", typeof(WordByWordTextPatch));
            Hook(harmony, "Wizards.UI.TutorialBox", "Show", typeof(TutorialBoxPatch));
            Hook(harmony, "Wizards.UI.MapItemDetails", "SetShown", typeof(MapItemDetailsPatch));
        }

        /// <summary>
        /// A missing type or method is logged and skipped, so the other hooks still go in.
        /// </summary>
        private static void Hook(Harmony harmony, string typeName, string methodName, Type patch, Type[]? parameters = null)
        {
            try
            {
                var type = AccessTools.TypeByName(typeName);
                // A null type short-circuits, so a missing class and a missing method both end in
                // the same "Not found" line.
                var target = type == null ? null : AccessTools.Method(type, methodName, parameters);
                if (target == null)
                {
                    log?.LogInfo("Not found: " + typeName + "." + methodName);
                    return;
                }

                // A patch class may define only one of Prefix and Postfix; the absent one is
                // passed to Patch as null.
                var prefix = AccessTools.Method(patch, "Prefix");
                var postfix = AccessTools.Method(patch, "Postfix");
                harmony.Patch(target, prefix == null ? null : new HarmonyMethod(prefix), postfix == null ? null : new HarmonyMethod(postfix));
                log?.LogInfo("Hooked " + typeName + "." + methodName);
            }
            catch (Exception e)
            {
                // Any exception from lookup or patching, e.g. a patch method Harmony rejects,
                // lands here, so Awake goes on with the next hook.
                log?.LogInfo("Hook failed (" + typeName + "." + methodName + "): " + e.Message);
            }
        }

        internal static void TranslateMapDetails(object instance)
        {
            // Sends map item details through the TutorialBoxPatch routine, labelled "MapDetails".
            TutorialBoxPatch.TranslateAndRecord(instance, "MapDetails");
        }

        internal static void LogPanel(string originalName, string originalDescription, string name, string description)
        {
            // Gives one line per panel, e.g. "New Game -> ニューゲーム / Options -> 設定", the form the
            // tests look for.
            log?.LogInfo(originalName + " -> " + name + " / " + originalDescription + " -> " + description);
        }

        internal static void LogWordByWord(string original, string translated)
        {
            log?.LogInfo(original + " -> " + translated);
        }

        /// <summary>
        /// Each text is written once, kind first, one line each with line breaks written as \n, so the
        /// file collects what the tables still miss; texts the file already holds are not written again.
        /// </summary>
        internal static void RecordUntranslated(string? text, string kind)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // Each existing line is kind, tab, text, and Substring(IndexOf('\t') + 1) keeps only
            // the text, e.g. "WordByWord\tabc" seeds "abc"; a line without a tab gives IndexOf -1
            // and is kept whole. The ordinal comparer matches case-sensitively.
            recorded ??= new HashSet<string>(File.Exists(UntranslatedPath) ? File.ReadAllLines(UntranslatedPath).Select(line => line.Substring(line.IndexOf('\t') + 1)) : Enumerable.Empty<string>(), StringComparer.Ordinal);
            // Escaping keeps one text on one line, and the escaped form is also the key in the
            // set: "a", line break, "b" is stored and compared as a\nb with a literal backslash.
            var entry = text!.Replace("\n", "\\n");
            // The kind is not part of the key, so a text already recorded under one kind, this run
            // or an earlier one, is not written again under another.
            if (recorded.Add(entry))
            {
                File.AppendAllText(UntranslatedPath, kind + "\t" + entry + "\n");
            }
        }
    }
}

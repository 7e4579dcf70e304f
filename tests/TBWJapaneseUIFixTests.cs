/*
 * xUnit tests for TBWJapaneseUIFix, running on top of TBWJapanese. They count the hooks logged at
 * start, then drive each hooked surface and check the text it ends with, what was logged and what
 * untranslated.txt holds. Misses carry a fresh Guid, because RecordUntranslated writes a text only
 * once, even across runs, so a fixed text would be found only on the first run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using Wizards.Dialog;
using Wizards.SaveSystem;
using Wizards.UI;
using Xunit;

namespace Tests
{
    public class TBWJapaneseUIFixTests : Host
    {
        /// <summary>
        /// The same file RecordUntranslated writes, since the plug-in DLL is loaded from the test
        /// output folder.
        /// </summary>
        static readonly string Untranslated = Path.Combine(AppContext.BaseDirectory, "untranslated.txt");

        /// <summary>
        /// Counts whole lines equal to kind, tab, text; 0 while the file does not exist.
        /// </summary>
        static int Recorded(string line) => File.Exists(Untranslated) ? File.ReadAllLines(Untranslated).Count(l => l == line) : 0;

        [Fact]
        public void StartHooksEachTarget()
        {
            // "] Hooked " matches only the lines Hook writes after a successful patch; a target
            // that is not found logs "Not found" instead and lowers the count.
            Assert.Equal(12, Regex.Matches(StartLog, @"\] Hooked ").Count);
        }

        [Fact]
        public void SpeechAndBubbleAreTranslatedWithTheRetries()
        {
            var speech = new CasualSpeech();
            // The line carries CRLF and spaces around it, and the bubble text is in capitals, yet
            // both must still find their entries.
            speech.Say("Guide", "Are you \r\n sure? ");
            var bubble = new MapDialogueBubble();
            bubble.Show("DAMAGE");
            Assert.Equal("よろしいですか?", speech.lineText.text);
            Assert.Equal("ダメージ", bubble.text.text);
        }

        [Theory]
        [InlineData("Are you sure?", "よろしいですか?")] // fullwidth punctuation made ASCII
        [InlineData("  Are you\tsure?\r\n", "よろしいですか?")]
        [InlineData("Level complete.Well done!", "レベルクリア。お見事!")]
        [InlineData("Damage", "ダメージ")]
        [InlineData("Hits multiple targets.  Costs 1 mana per target. To fire early, select an existing target again.", "複数の対象に命中する。対象1体につきマナを1消費。1体だけを対象にする場合は、その対象をもう一度選ぶと発射できる。")]
        [InlineData("Not  in\r\nthe tables", "Not  in\r\nthe tables")]
        public void SetTextTranslatesThroughTheRetriesAndLeavesAMissAsGiven(string given, string shown)
        {
            // The last case must come back exactly as given, double space and CRLF included, not
            // in a normalised form.
            var text = new TextMeshProUGUI();
            text.SetText(given);
            Assert.Equal(shown, text.text);
        }

        [Fact]
        public void InfoPanelAndStatusItemAreTranslatedAndLogged()
        {
            var panel = new InfoPanel();
            var status = new StatusItem();
            // Capture keeps the LogPanel lines written while the two panels are filled; "damage"
            // in lower case still comes out translated.
            string log = Capture(() =>
            {
                panel.Show("New Game", "Options", "Quit");
                status.Setup("Continue", "damage");
            });
            Assert.Equal(new[] { "ニューゲーム", "設定", "終了", "つづきから", "ダメージ" }, new[] { panel.nameText.text, panel.descriptionText.text, panel.extraText.text, status.nameText.text, status.descriptionText.text });
            Assert.Contains("New Game -> ニューゲーム / Options -> 設定", log);
            Assert.Contains("Continue -> つづきから / damage -> ダメージ", log);
        }

        [Fact]
        public void AbilityInfoFieldsAreTranslated()
        {
            var ability = new AbilityInfo { displayName = "Quit", description = "damage", instructions = "Options" };
            ability.Refresh();
            // The fields themselves are read, not the TMP texts: after Refresh they hold the
            // Japanese strings.
            Assert.Equal(new[] { "終了", "ダメージ", "設定" }, new[] { ability.displayName, ability.description, ability.instructions });
        }

        [Theory]
        [InlineData("Continue", "つづきから")]
        [InlineData(" ", " ")]
        public void LevelHeaderNameIsTranslatedAndABlankOneLeft(string name, string shown)
        {
            // A name of one space must come back as it is.
            Assert.Equal(shown, new SaveSlot { header = { name = name } }.GetLevelHeader().name);
        }

        [Fact]
        public void WordByWordTextIsTranslatedBeforeTypingAndAMissRecorded()
        {
            // "typed" gets an eventualText and "laid" only the text its constructor lays, so both
            // paths of StartTyping are covered; the third text is a new miss.
            var typed = new WordByWordText("") { eventualText = "New Game" };
            var laid = new WordByWordText("Options");
            string miss = "Unknown " + Guid.NewGuid();
            string log = Capture(() =>
            {
                typed.StartTyping();
                laid.StartTyping();
                new WordByWordText("") { eventualText = miss }.StartTyping();
            });
            Assert.Equal("ニューゲーム", typed.text.text);
            Assert.Equal("設定", laid.text.text);
            Assert.Contains("New Game -> ニューゲーム", log);
            // The miss appears exactly once, under the kind WordByWord.
            Assert.Equal(1, Recorded("WordByWord\t" + miss));
        }

        [Fact]
        public void TitledPanelsAreTranslatedWhenShownAndMissesRecorded()
        {
            string miss = "Unknown " + Guid.NewGuid();
            var tutorial = new TutorialBox("Options", miss);
            tutorial.Show();
            var credits = new CreditsScroller("Quit", "Continue");
            credits.enabled = true;
            // "Turn 1" gives the exact entry 最初のターン, as in the TBWJapanese tests.
            var chapters = new ChapterSelect("Turn 1", "New Game");
            chapters.Refresh();
            var shown = new MapItemDetails("damage", "Quit");
            shown.SetShown(true);
            var hidden = new MapItemDetails("damage", "Quit");
            hidden.SetShown(false);
            // "hidden" keeps "damage" because SetShown(false) never turns it on; the tutorial
            // content is not in the tables and stays as given, recorded under TutorialBox/content.
            Assert.Equal(new[] { "設定", miss, "終了", "つづきから", "最初のターン", "ニューゲーム", "ダメージ", "終了", "damage" },
                new[] { tutorial.title.text, tutorial.content.text, credits.title.text, credits.content.text, chapters.title.text, chapters.content.text, shown.title.text, shown.content.text, hidden.title.text });
            Assert.Equal(1, Recorded("TutorialBox/content\t" + miss));
        }

        [Fact]
        public void UntranslatedHoldsEachMissOnceWithItsKind()
        {
            string miss = "Unknown " + Guid.NewGuid();
            // The miss is first recorded as the tutorial title; the two word-by-word texts then
            // show that a line break is stored escaped and that the same text is not written again
            // under another kind.
            new TutorialBox(miss, "Options").Show();
            new WordByWordText("") { eventualText = miss + "\nsecond line" }.StartTyping();
            new WordByWordText("") { eventualText = miss }.StartTyping();
            Assert.Equal(1, Recorded("TutorialBox/title\t" + miss));
            Assert.Equal(1, Recorded("WordByWord\t" + miss + "\\nsecond line"));
            // 0 because the set is keyed by text alone, not by kind.
            Assert.Equal(0, Recorded("WordByWord\t" + miss));
        }
    }
}

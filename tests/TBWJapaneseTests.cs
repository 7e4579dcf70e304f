/*
 * xUnit tests for TBWJapanese, run against the plug-ins that Host has already loaded. They check
 * the start-up log, texts and choices translated through the hooks, and the font fallback added on
 * enable. A temporary data folder tests how bad tables are handled, and MiniJson and TextFix are
 * also called directly.
 */
using System;
using System.IO;
using TBWJapanese;
using TMPro;
using Wizards.Dialog;
using Xunit;

namespace Tests
{
    public class TBWJapaneseTests : Host
    {
        [Fact]
        public void StartLoadsTheTablesAndHooks()
        {
            // These are the counts UiText.Load logged for the tables it read at start-up, so
            // changing the tables means changing these numbers.
            Assert.Contains("UI テキスト: 完全一致 8 / 正規表現 1 / 部分置換 1", StartLog);
            Assert.Contains("TMP_Text.text をフック", StartLog);
            Assert.Contains("AddChoice をフック: Wizards.Dialog.ConversationCanvas", StartLog);
            Assert.Contains("AddChoice をフック: Wizards.Dialog.MidGameConversationCanvas", StartLog);
            Assert.Contains("OnEnable をフック: TextMeshProUGUI", StartLog);
            // The trailing \n tells the TextMeshPro line apart from the TextMeshProUGUI one, which
            // also contains "TextMeshPro".
            Assert.Contains("OnEnable をフック: TextMeshPro\n", StartLog);
        }

        [Theory]
        [InlineData("New Game", "ニューゲーム")]
        [InlineData("Turn 1", "最初のターン")] // the exact entry wins over the pattern
        [InlineData("Turn 3: 5 Gold", "ターン3: 5 ゴールド")] // the pattern, then the replacement on its output
        [InlineData("Not in the tables", "Not in the tables")]
        [InlineData("", "")]
        public void TextSetOnATmpTextIsTranslated(string given, string shown)
        {
            // Setting text passes through the TMP_Text.text hook; an unknown or empty text must
            // come back as given.
            Assert.Equal(shown, new TextMeshPro { text = given }.text);
        }

        [Fact]
        public void ChoicesOfBothCanvasesShowMoveOnInJapanese()
        {
            var canvas = new ConversationCanvas();
            canvas.AddChoice("Leave [move on]");
            var midGame = new MidGameConversationCanvas();
            midGame.AddChoice("Leave [move on]");
            // Only the bracketed tag becomes Japanese, in fullwidth brackets; "Leave" stays in
            // English.
            Assert.Equal("Leave ［先へ進む］", canvas.currentChoices[0].myText.text);
            Assert.Equal("Leave ［先へ進む］", midGame.currentChoices[0].myText.text);
        }

        [Fact]
        public void EnablingATextAddsTheJapaneseFallbackToItsFontOnce()
        {
            var font = new TMP_FontAsset();
            // Two kinds of text share one font, so the single fallback shows that AddFallback's
            // Contains check holds across both OnEnable hooks.
            new TextMeshProUGUI { font = font }.enabled = true;
            new TextMeshPro { font = font }.enabled = true;
            // "Yu Gothic UI SDF" comes from the first OS font name plus the " SDF" that this
            // build's CreateFontAsset appends.
            Assert.Equal("Yu Gothic UI SDF", Assert.Single(font.fallbackFontAssetTable).name);
        }

        [Fact]
        public void MissingOrMalformedTablesAndBadPatternsAreLoggedAndSkipped()
        {
            // DataDir points at a temporary folder with a cut-off ui_exact.json and a
            // ui_regex.json whose first key is a bad pattern; any table file that is absent gives
            // the "file missing" line. DataDir is restored even if Load throws.
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "ui_exact.json"), "{ \"Round 1\": ");
            // In the C# source \\\\d becomes \\d in the JSON text, which MiniJson reads as the
            // regex \d.
            File.WriteAllText(Path.Combine(dir, "ui_regex.json"), "{ \"Round (\": \"x\", \"^Round (\\\\d+)$\": \"第$1ラウンド\" }");
            string dataDir = Plugin.DataDir;
            Plugin.DataDir = dir;
            string log;
            try { log = Capture(UiText.Load); }
            finally { Plugin.DataDir = dataDir; }
            Assert.Contains("UI テキストの読み込み失敗 ui_exact.json", log);
            Assert.Contains("正規表現が不正: Round (", log);
            Assert.Contains("UI テキストのファイルが無い", log);
            // The valid pattern after the bad one still loads, and $1 carries the digit, so "Round
            // 2" becomes 第2ラウンド.
            Assert.Equal("第2ラウンド", UiText.Apply("Round 2"));
        }

        [Fact]
        public void MiniJsonKeepsOrderAndDuplicatesAndReadsEscapes()
        {
            // After C# unescaping, the JSON value holds one of each escape ReadString handles; the
            // second key "a" stays as a separate pair.
            var pairs = MiniJson.ParseStringPairs("{ \"a\": \"\\\"\\\\\\/\\b\\f\\n\\r\\t\\u3042\", \"a\" : \"2\" }");
            Assert.Equal(2, pairs.Count);
            Assert.Equal("\"\\/\b\f\n\r\tあ", pairs[0].Value);
            Assert.Equal("2", pairs[1].Value);
            Assert.Empty(MiniJson.ParseStringPairs(" {} "));
        }

        [Theory]
        [InlineData("")]
        [InlineData("[]")]
        [InlineData("{ \"a\": 1 }")]
        [InlineData("{ \"a\" \"b\" }")]
        [InlineData("{ \"a\": \"b\" ")]
        [InlineData("{ \"a\": \"b\", }")]
        [InlineData("{ \"a\": \"\\x\" }")]
        [InlineData("{ \"a\": \"\\u30\" }")]
        [InlineData("{ \"a\": \"b\" } {")]
        public void MiniJsonRejectsWhatIsNotAnObjectOfStrings(string json)
        {
            Assert.Throws<FormatException>(() => MiniJson.ParseStringPairs(json));
        }

        [Theory]
        [InlineData("a\r\nb", "a\nb")]
        [InlineData("a\\nb", "a\nb")]
        [InlineData("", "")]
        [InlineData(null, null)]
        public void TextFixMakesLineBreaksAsWritten(string given, string fixedText)
        {
            // A literal backslash-n, as written in a translation sheet, becomes a real line break;
            // null passes straight through.
            Assert.Equal(fixedText, TextFix.Apply(given));
        }
    }
}

// The host's part: loads both plug-ins as BepInEx does, then shows each line typed in through the game's surfaces.
using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using TMPro;
using Wizards.Dialog;
using Wizards.SaveSystem;
using Wizards.UI;

// TBWJapanese is listed first; this Chainloader takes the DLLs in the order given, and the UIFix
// plug-in declares TBWJapanese as its dependency.
Chainloader.LoadPlugins(Path.Combine(AppContext.BaseDirectory, "TBWJapanese.dll"), Path.Combine(AppContext.BaseDirectory, "TBWJapaneseUIFix.dll"));

var gameFont = new TMP_FontAsset { name = "LiberationSans SDF" };
// Setting enabled runs OnEnable, which TBWJapanese hooks; the next line prints gameFont's fallback
// list, or nothing while that list is still null.
new TextMeshProUGUI { font = gameFont }.enabled = true;
Console.WriteLine("fallbacks of " + gameFont.name + ": " + string.Join(", ", gameFont.fallbackFontAssetTable?.Select(f => f.name) ?? new string[0]));
Console.WriteLine("Type a line of the game's text (end with Ctrl+D):");

string? line;
// ReadLine returns null at end of input, on Ctrl+D (Ctrl+Z then Enter on Windows), which ends the
// loop.
while ((line = Console.ReadLine()) != null)
{
    // The same line goes through every surface in turn, so the output shows which hooks translate
    // it and which leave it as typed.
    Show("TMP_Text.text", new TextMeshProUGUI { text = line }.text);
    var setText = new TextMeshProUGUI();
    setText.SetText(line);
    Show("SetText", setText.text);
    var canvas = new ConversationCanvas();
    canvas.AddChoice(line);
    Show("conversation choice", canvas.currentChoices[0].myText.text);
    var midGame = new MidGameConversationCanvas();
    midGame.AddChoice(line);
    Show("mid-game choice", midGame.currentChoices[0].myText.text);
    var speech = new CasualSpeech();
    speech.Say("Guide", line);
    Show("casual speech", speech.lineText.text);
    var bubble = new MapDialogueBubble();
    bubble.Show(line);
    Show("map bubble", bubble.text.text);
    var panel = new InfoPanel();
    panel.Show(line, line, line);
    Show("info panel", panel.nameText.text + " | " + panel.descriptionText.text + " | " + panel.extraText.text);
    var status = new StatusItem();
    status.Setup(line, line);
    Show("status item", status.nameText.text + " | " + status.descriptionText.text);
    var ability = new AbilityInfo { displayName = line, description = line, instructions = line };
    ability.Refresh();
    Show("ability info", ability.nameText.text + " | " + ability.descriptionText.text + " | " + ability.instructionsText.text);
    // LevelHeader is a struct: the nested initializer sets name on the slot's own header field,
    // and GetLevelHeader returns a copy of it.
    Show("level header", new SaveSlot { header = { name = line } }.GetLevelHeader().name);
    // With an empty laid text, StartTyping shows eventualText.
    var typed = new WordByWordText("") { eventualText = line };
    typed.StartTyping();
    Show("word-by-word text", typed.text.text);
    var tutorial = new TutorialBox(line, line);
    tutorial.Show();
    Show("tutorial box", tutorial.title.text + " | " + tutorial.content.text);
    var credits = new CreditsScroller(line, line);
    // CreditsScroller is hooked at OnEnable, so turning enabled on is what runs the hooked method.
    credits.enabled = true;
    Show("credits", credits.title.text + " | " + credits.content.text);
    var chapters = new ChapterSelect(line, line);
    chapters.Refresh();
    Show("chapter select", chapters.title.text + " | " + chapters.content.text);
    var details = new MapItemDetails(line, line);
    // SetShown(true) turns the panel on; with false it would stay off and its texts would not be
    // touched.
    details.SetShown(true);
    Show("map item details", details.title.text + " | " + details.content.text);
}

// Pads the surface name to 20 columns so the shown texts line up.
static void Show(string surface, string shown) => Console.WriteLine(surface.PadRight(20) + shown);

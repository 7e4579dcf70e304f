// Stand-in for the game's own classes that the plug-ins hook: each shows its text in TMP texts as the game
// would; texts a panel is built with are laid as the scene holds them, not set through the text setter.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Wizards.Dialog
{
    public class Choice
    {
        /// <summary>
        /// Here a TextMeshProUGUI made with new works as a plain object; in Unity a MonoBehaviour
        /// cannot be created with new (Unity warns and gives no working component), and texts come
        /// from the scene or AddComponent.
        /// </summary>
        public TextMeshProUGUI myText = new TextMeshProUGUI();
    }

    public class ConversationCanvas : MonoBehaviour
    {
        public List<Choice> currentChoices = new List<Choice>();

        public void AddChoice(string label) => currentChoices.Add(new Choice { myText = { text = label } });
    }

    public class MidGameConversationCanvas : MonoBehaviour
    {
        public List<Choice> currentChoices = new List<Choice>();

        public void AddChoice(string label) => currentChoices.Add(new Choice { myText = { text = label } });
    }

    public class CasualSpeech : MonoBehaviour
    {
        public TextMeshProUGUI speakerText = new TextMeshProUGUI(), lineText = new TextMeshProUGUI();

        public void Say(string speaker, string line) { speakerText.text = speaker; lineText.text = line; }
    }
}

namespace Wizards.SaveSystem
{
    public struct LevelHeader
    {
        public string name;
    }

    public class SaveSlot
    {
        public LevelHeader header;

        public LevelHeader GetLevelHeader() => header;
    }
}

namespace Wizards.UI
{
    public class MapDialogueBubble : MonoBehaviour
    {
        public TextMeshPro text = new TextMeshPro();

        public void Show(string line) => text.text = line;
    }

    public class InfoPanel : MonoBehaviour
    {
        public TextMeshProUGUI nameText = new TextMeshProUGUI(), descriptionText = new TextMeshProUGUI(), extraText = new TextMeshProUGUI();

        public void Show(string name, string description, string extra) { nameText.text = name; descriptionText.text = description; extraText.text = extra; }
    }

    public class StatusItem : MonoBehaviour
    {
        public TextMeshProUGUI nameText = new TextMeshProUGUI(), descriptionText = new TextMeshProUGUI();

        public void Setup(string name, string description) { nameText.text = name; descriptionText.text = description; }
    }

    public class AbilityInfo : MonoBehaviour
    {
        public string displayName, description, instructions;
        public TextMeshProUGUI nameText = new TextMeshProUGUI(), descriptionText = new TextMeshProUGUI(), instructionsText = new TextMeshProUGUI();

        public void Refresh() { nameText.text = displayName; descriptionText.text = description; instructionsText.text = instructions; }
    }

    public class WordByWordText : MonoBehaviour
    {
        public string eventualText;
        public TMP_Text text;

        public WordByWordText(string laid) { text = new TextMeshProUGUI { m_text = laid }; }

        // Types eventualText out into the text component; with none, the text it holds is typed.
        public void StartTyping() { if (!string.IsNullOrEmpty(eventualText)) text.text = eventualText; }
    }

    // A panel with a title and a content text, as the scene lays them.
    public class TitledPanel : MonoBehaviour
    {
        public TMP_Text title, content;

        public TitledPanel(string titleText, string contentText)
        {
            title = new TextMeshProUGUI { m_text = titleText };
            content = new TextMeshProUGUI { m_text = contentText };
        }
    }

    public class TutorialBox : TitledPanel
    {
        public TutorialBox(string titleText, string contentText) : base(titleText, contentText) { }

        public void Show() => enabled = true;
    }

    public class CreditsScroller : TitledPanel
    {
        public CreditsScroller(string titleText, string contentText) : base(titleText, contentText) { }

        void OnEnable() { }
    }

    public class ChapterSelect : TitledPanel
    {
        public ChapterSelect(string titleText, string contentText) : base(titleText, contentText) { }

        public void Refresh() { }
    }

    public class MapItemDetails : TitledPanel
    {
        public MapItemDetails(string titleText, string contentText) : base(titleText, contentText) { }

        public void SetShown(bool shown) => enabled = shown;
    }
}

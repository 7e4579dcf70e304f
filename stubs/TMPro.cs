// Stand-in for TextMeshPro: texts hold their string and font, font assets their fallback list; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public List<TMP_FontAsset> fallbackFontAssetTable;

        public static TMP_FontAsset CreateFontAsset(Font font) => new TMP_FontAsset { name = font.name + " SDF" };
    }

    public abstract class TMP_Text : MonoBehaviour
    {
        // The text as the game's scene lays it, without going through the setter.
        internal string m_text;

        public TMP_FontAsset font { get; set; }

        public virtual string text { get => m_text; set => m_text = value; }

        public void SetText(string sourceText) => m_text = sourceText;

        protected virtual void OnEnable() { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        protected override void OnEnable() { }
    }

    public class TextMeshPro : TMP_Text
    {
        protected override void OnEnable() { }
    }
}

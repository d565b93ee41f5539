// Stand-in for TextMeshPro (TMPro text components): TMP_Text, TextMeshProUGUI and TextMeshPro hold their text and
// settings; sizes and the text info (characters, lines, links) are estimated from the text, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028
    }

    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public float ascender;
        public float descender;
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string linkId;

        public string GetLinkID() { return linkId ?? string.Empty; }
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public int linkCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public void SetText(string sourceText) { text = sourceText; }

        public TMP_FontAsset font;
        public Material fontMaterial;

        [SerializeField] protected float m_fontSize = 36f;
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMin;
        public float fontSizeMax = 72f;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public Vector4 margin;
        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
        public bool isTextOverflowing { get { return false; } }

        // The estimate: each character is half a font size wide, each line one font size high.
        private float CharWidth { get { return m_fontSize * 0.5f; } }
        private float LineHeight { get { return m_fontSize; } }

        public float preferredWidth { get { return GetPreferredValues(m_text).x; } }
        public float preferredHeight { get { return GetPreferredValues(m_text).y; } }

        public Vector2 GetPreferredValues() { return GetPreferredValues(m_text); }
        public Vector2 GetPreferredValues(string text) { return GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity); }

        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            int longest;
            int lines = Layout(text ?? string.Empty, width, null, null, out longest);
            return new Vector2(longest * CharWidth + margin.x + margin.z, lines * LineHeight + margin.y + margin.w);
        }

        // Worked out from the current text on each read.
        public TMP_TextInfo textInfo { get { return BuildTextInfo(); } }

        public void ForceMeshUpdate() { }

        private float WrapWidth
        {
            get
            {
                RectTransform rt = rectTransform;
                if (rt == null || rt.rect.width <= 0f) return float.PositiveInfinity;
                return rt.rect.width - margin.x - margin.z;
            }
        }

        // Lays the visible text out in lines (at line breaks and, with a width, where a line is full) and returns
        // the line count; when lists are given, also records each character (a line break counts as one) and the links.
        private int Layout(string source, float width, List<TMP_CharacterInfo> chars, List<TMP_LinkInfo> links, out int longest)
        {
            int perLine = float.IsInfinity(width) ? int.MaxValue : Math.Max(1, (int)(width / CharWidth));
            int line = 0, col = 0, visible = 0, linkStart = -1;
            string linkId = null;
            longest = 0;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (c == '<')
                {
                    int end = source.IndexOf('>', i);
                    if (end > i)
                    {
                        string tag = source.Substring(i + 1, end - i - 1);
                        if (tag.StartsWith("link=", StringComparison.OrdinalIgnoreCase))
                        {
                            linkStart = visible;
                            linkId = tag.Substring(5).Trim('"', '\'');
                        }
                        else if (tag.Equals("/link", StringComparison.OrdinalIgnoreCase) && linkStart >= 0)
                        {
                            if (links != null)
                                links.Add(new TMP_LinkInfo { linkId = linkId, linkTextfirstCharacterIndex = linkStart, linkTextLength = visible - linkStart });
                            linkStart = -1;
                        }
                        i = end;
                        continue;
                    }
                }
                if (c != '\n' && col >= perLine) { line++; col = 0; }
                if (chars != null)
                {
                    float top = -line * LineHeight;
                    chars.Add(new TMP_CharacterInfo
                    {
                        character = c, index = i,
                        ascender = top, descender = top - LineHeight,
                        bottomLeft = new Vector3(col * CharWidth, top - LineHeight, 0f),
                        topRight = new Vector3((col + 1) * CharWidth, top, 0f)
                    });
                }
                visible++;
                if (c == '\n') { line++; col = 0; continue; }
                col++;
                longest = Math.Max(longest, col);
            }
            return visible == 0 ? 0 : (col > 0 ? line + 1 : line);
        }

        private TMP_TextInfo BuildTextInfo()
        {
            List<TMP_CharacterInfo> chars = new List<TMP_CharacterInfo>();
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            int longest;
            int lines = Layout(m_text, WrapWidth, chars, links, out longest);
            return new TMP_TextInfo
            {
                characterCount = chars.Count, lineCount = lines, characterInfo = chars.ToArray(),
                linkCount = links.Count, linkInfo = links.ToArray()
            };
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get { return renderer.sortingOrder; } set { renderer.sortingOrder = value; } }
        public int sortingLayerID { get { return renderer.sortingLayerID; } set { renderer.sortingLayerID = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TMP_SubMesh : MonoBehaviour
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }
}

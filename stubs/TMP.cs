// Stand-in for TextMesh Pro (TMPro TMP_Text, TextMeshProUGUI, TMP_Dropdown): not the real package; only what the game's scripts call.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
        public TMP_MeshInfo[] meshInfo;
    }

    public struct TMP_CharacterInfo
    {
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    [System.Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    /// <summary>
    /// The "mesh" is one material with four vertex colours per character; setting text or color
    /// rebuilds it with every vertex in the text's color.
    /// </summary>
    public class TMP_Text : Graphic
    {
        string m_text = "";
        TMP_TextInfo m_textInfo;
        Mesh m_mesh;

        public string text
        {
            get => m_text;
            set { m_text = value ?? ""; ForceMeshUpdate(); }
        }

        public void SetText(string sourceText) => text = sourceText;

        public override Color color
        {
            get => base.color;
            set { base.color = value; ForceMeshUpdate(); }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null) { ForceMeshUpdate(); }
                return m_textInfo;
            }
        }

        public Mesh mesh => m_mesh ??= new Mesh();

        public void ForceMeshUpdate()
        {
            // characterCount is the raw string length, rich-text tags included. Real TMP parses
            // the tags out before it counts characters.
            int count = m_text.Length;
            var info = new TMP_TextInfo { characterCount = count, characterInfo = new TMP_CharacterInfo[count] };
            Color32[] colors = new Color32[4 * count];
            Color32 c = color;
            for (int i = 0; i < count; i++)
            {
                info.characterInfo[i] = new TMP_CharacterInfo { materialReferenceIndex = 0, vertexIndex = 4 * i };
            }
            for (int i = 0; i < colors.Length; i++) { colors[i] = c; }
            info.meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
            m_textInfo = info;
        }

        /// <summary>
        /// Both methods do nothing here, unlike TMP, so edited vertex colours never reach a mesh.
        /// Shown reads them straight from textInfo instead.
        /// </summary>
        public void UpdateGeometry(Mesh mesh, int index) { }

        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        /// <summary>
        /// The text as drawn: when some but not all characters' vertex colours differ from the text's
        /// color, only those characters followed by "..." (a typing effect in progress).
        /// </summary>
        internal string Shown()
        {
            TMP_TextInfo info = m_textInfo;
            if (info == null || info.characterCount != m_text.Length || info.meshInfo[0].colors32 == null) { return m_text; }
            Color32 c = color;
            Color32[] colors = info.meshInfo[0].colors32;
            var edited = new StringBuilder();
            for (int i = 0; i < info.characterCount; i++)
            {
                int v = info.characterInfo[i].vertexIndex;
                for (int k = v; k < v + 4 && k < colors.Length; k++)
                {
                    if (!colors[k].Equals(c)) { edited.Append(m_text[i]); break; }
                }
            }
            return edited.Length > 0 && edited.Length < m_text.Length ? edited + "..." : m_text;
        }

        internal override void AfterClone() => ForceMeshUpdate();
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        int m_value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        /// <summary>onValueChanged fires only on a change.</summary>
        public int value
        {
            get => m_value;
            set
            {
                // Unlike TMP_Dropdown, the value is not clamped to the range of the options.
                if (value == m_value) { return; }
                m_value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options) { this.options.Add(new OptionData(option)); }
        }
    }
}

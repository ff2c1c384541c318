// Stand-in for TextMesh Pro's components: they hold their values; nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public enum TextAlignmentOptions { Center = 514 }

	public sealed class TMP_InputField : Behaviour
	{
		public string text { get; set; } = string.Empty;
	}

	public sealed class TextMeshPro : Behaviour
	{
		public TextAlignmentOptions alignment { get; set; }
		public float fontSize { get; set; }
		public string text { get; set; }
		public Color color { get; set; }
	}
}

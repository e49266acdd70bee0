// Stand-in for TMPro.TMP_Text and TMPro.TextMeshPro (TextMesh Pro), written for this project.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		/// <summary>
		/// A plain field here. In TextMesh Pro, text is a property.
		/// </summary>
		public string text = "";
	}

	public class TextMeshPro : TMP_Text
	{
	}
}

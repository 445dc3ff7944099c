// Stand-in for TextMesh Pro's 3D text (not the real library): keeps the text and colour; nothing is rendered.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}
}

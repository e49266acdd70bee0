// Stand-in for UnityEngine.UI (Graphic, MaskableGraphic, Image, Text, Selectable, SpriteState, Button, Scrollbar, ScrollRect) (Unity UI), written for this project.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform => transform as RectTransform;
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float fill = 1f;

		public Sprite sprite;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
		public Sprite selectedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		Graphic target;

		public bool interactable = true;
		public SpriteState spriteState;

		// Unity's editor points a new Selectable at the Graphic beside it; the first read does the same here.
		public Image image { get => (target ? target : (target = GetComponent<Graphic>())) as Image; set => target = value; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Scrollbar : Selectable
	{
		float v;

		public float value { get => v; set => v = Mathf.Clamp01(value); }
	}

	public class ScrollRect : MonoBehaviour { }
}

// Stand-in for Unity's UnityEngine.UI widgets that the game uses: they keep their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public bool isFocused { get; private set; }
		public void Select() => isFocused = true;
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		string value = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		// Setting a new text raises onValueChanged, as typing does.
		public string text { get => value; set { value ??= ""; if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); } }
	}
}

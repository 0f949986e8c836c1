// Stand-in for the Unity engine (UnityEngine.UI, .Events, .EventSystems, .Networking, .SocialPlatforms): UI components as plain state.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public abstract class UnityEventBase { }
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.Networking
{
	// Only the namespace is imported by src.
	public class UnityWebRequest { }
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { AllTime = 2 }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}
	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}
	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		/// <summary>
		/// Only an explicit Invoke raises onClick here; in Unity a click or submit on an
		/// interactable button raises it.
		/// </summary>
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}
	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		string value = "";
		// As in Unity 5, setting text raises onValueChanged when it changes.
		public string text
		{
			get => value;
			set
			{
				value ??= "";
				if (this.value == value) return;
				this.value = value;
				onValueChanged.Invoke(value);
			}
		}
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
	}
	public class ScrollRect : UIBehaviour
	{
		public float verticalNormalizedPosition { get; set; } = 1f;
		public float horizontalNormalizedPosition { get; set; }
	}
}

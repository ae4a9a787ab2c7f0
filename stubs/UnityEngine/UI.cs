// Stand-in for the Unity engine (UnityEngine.UI and UnityEngine.CanvasGroup): UI components as plain holders of what scripts set (nothing is drawn); value changes call the onValueChanged listeners; a host's press calls onClick.
using UnityEngine.Events;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, LowerCenter = 7 }

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		private static Material _defaultMaterial;
		private Material _material;

		public Color color { get; set; } = Color.white;

		/// <summary>The material set, else the shared default UI material.</summary>
		public Material material
		{
			get
			{
				if ((object)_material != null) return _material;
				if (_defaultMaterial == null) _defaultMaterial = new Material(Shader.Find("UI/Default"));
				return _defaultMaterial;
			}
			set { _material = value; }
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; set; } = new UnityEvent();
	}

	public class Slider : Selectable
	{
		private float _value;

		public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

		/// <summary>Clamped to the default range 0..1; a change calls the listeners with the new value.</summary>
		public float value
		{
			get => _value;
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (_value == clamped) return;
				_value = clamped;
				onValueChanged.Invoke(clamped);
			}
		}
	}

	public class Toggle : Selectable
	{
		private bool _isOn;

		public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

		/// <summary>A change calls the listeners with the new state.</summary>
		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}
}

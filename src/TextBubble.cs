/*
 * Wraps a UI text element whose text, color and alignment pass straight through the properties.
 * Fade switches the CanvasGroup opacity between a background value and the opacity it had at
 * Awake.
 */
namespace LostInBardo
{
	using UnityEngine;
	using UnityEngine.UI;

	// Нужен для оторжки текста в обработаном формате.
	public class TextBubble : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup _canvasGroup = null;

		[SerializeField]
		private Text _text = null;
		[SerializeField]
		private RectTransform _transform;

		private float _alphaInForeground;
		[SerializeField]
		private float _alphaInBackground = 0.5f;

		public string Text
		{
			get { return _text.text; }
			set { _text.text = value; }
		}

		public Color Color
		{
			get { return _text.color; }
			set { _text.color = value; }
		}

		public TextAnchor Alignment
		{
			get { return _text.alignment; }
			set { _text.alignment = value; }
		}

		public RectTransform Transform
		{
			get { return _transform; }
		}

		/// <summary>
		/// Fade depends on the foreground alpha captured in Awake, so calling it before Awake
		/// applies 0 when fade is false.
		/// </summary>
		public void Fade(bool fade)
		{
		if (fade)
			{
				_canvasGroup.alpha = _alphaInBackground;
			}
			else
			{
				_canvasGroup.alpha = _alphaInForeground;
			}
		}

		private void Awake()
		{
			// Falls back to the CanvasGroup on this object when none is assigned in the inspector.
			_canvasGroup = _canvasGroup ? _canvasGroup : GetComponent<CanvasGroup>();
			_alphaInForeground = _canvasGroup.alpha;
		}
	}
}

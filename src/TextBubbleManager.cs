namespace LostInBardo
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Shows the player's phrases in text bubbles at the player's bubble locator. Each phrase gets a
	/// bubble of its own; a newer phrase sends the older bubbles back.
	/// </summary>
	public class TextBubbleManager : MonoBehaviour
	{
		[SerializeField]
		private TextBubble _bubblePrefab = null;

		[SerializeField]
		private Color _mainCharacterColor = Color.white;
		[SerializeField]
		private TextAnchor _mainCharacterAlignment = TextAnchor.LowerCenter;

		/// <summary>
		/// A phrase is shown for _minTimeToShow plus _timePerLetter for each of its letters.
		/// </summary>
		[SerializeField]
		private float _minTimeToShow = 1.5f;
		[SerializeField]
		private float _timePerLetter = 0.06f;

		/// <summary>
		/// Shown bubbles, the newest last.
		/// </summary>
		private readonly List<TextBubble> _bubbles = new List<TextBubble>();

		public static TextBubbleManager Instance { get; private set; }

		/// <summary>
		/// Shows already localised text after delay seconds; null or empty text shows nothing.
		/// </summary>
		public void ShowMainCharacterPhrase(string text, float delay = 0)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			StartCoroutine(ShowPhrase(text, delay));
		}

		/// <summary>
		/// Says the localised keys one after another, or, with random, one key picked at random.
		/// </summary>
		public void ShowMainCharacterPhrase(string[] keys, float delay = 0, bool random = false)
		{
			if (random)
			{
				ShowMainCharacterPhrase(Localisation.GetString(keys[Random.Range(0, keys.Length)]), delay);
			}
			else
			{
				StartCoroutine(ShowPhrases(keys, delay));
			}
		}

		/// <summary>
		/// Hides every bubble at once and drops the phrases still waiting to be shown.
		/// </summary>
		public void HideAll()
		{
			StopAllCoroutines();

			foreach (var bubble in _bubbles.ToArray())
			{
				Hide(bubble);
			}
		}

		/// <summary>
		/// Hides the newest phrase shown; returns whether one was shown.
		/// </summary>
		public bool TrySkip()
		{
			if (_bubbles.Count == 0)
			{
				return false;
			}

			Hide(_bubbles[_bubbles.Count - 1]);
			return true;
		}

		private IEnumerator ShowPhrases(string[] keys, float delay)
		{
			foreach (var key in keys)
			{
				var text = Localisation.GetString(key);
				if (!string.IsNullOrEmpty(text))
				{
					yield return StartCoroutine(ShowPhrase(text, delay));
					delay = 0;
				}
			}
		}

		/// <summary>
		/// Ends when the phrase's time is over or the bubble was hidden before.
		/// </summary>
		private IEnumerator ShowPhrase(string text, float delay)
		{
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}

			foreach (var shown in _bubbles)
			{
				shown.Fade(true);
			}

			var bubble = Instantiate(_bubblePrefab, transform);
			bubble.Text = text;
			bubble.Color = _mainCharacterColor;
			bubble.Alignment = _mainCharacterAlignment;
			_bubbles.Add(bubble);

			var timeLeft = _minTimeToShow + text.Length * _timePerLetter;
			while (timeLeft > 0 && _bubbles.Contains(bubble))
			{
				bubble.Transform.position = PlayerController.Instance.GetBubbleLocator().position;
				yield return null;
				timeLeft -= Time.deltaTime;
			}

			if (_bubbles.Contains(bubble))
			{
				Hide(bubble);
			}
		}

		/// <summary>
		/// Deactivated at once; the object itself goes at the end of the frame.
		/// </summary>
		private void Hide(TextBubble bubble)
		{
			_bubbles.Remove(bubble);
			bubble.gameObject.SetActive(false);
			Destroy(bubble.gameObject);
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}

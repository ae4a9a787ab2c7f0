using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {
	/// <summary>
	/// One cell of the inventory bar: holds a stack of one item, shows its icon and count, passes
	/// clicks to InventoryData and shows the item's description while the mouse is over it.
	/// Animations step along the curves from Init by InventoryData.CellFadeTime each frame, so
	/// they cover the curves' time from 0 to 1.
	/// </summary>
	[RequireComponent(typeof(Collider2D))]
	public class InventoryCell : MonoBehaviour {
		[SerializeField] private Image _image;
		[SerializeField] private Image _flyingImage;
		[SerializeField] private Text _count;
		[SerializeField] private float _vibrationAmplitude = 0.5f;

		private AnimationCurve _posCurve;
		private AnimationCurve _scaleCurve;
		private Vector3 _imagePosition;
		private Coroutine _animation;
		private bool _vibrating;

		/// <summary>
		/// 1-based across all pages.
		/// </summary>
		public int CellNumber { get; set; }
		public int CellGroup { get; set; }
		public ItemInteractive Item { get; private set; }
		public int Count { get; private set; }
		public bool CurrentlyOver { get; private set; }
		public bool AnimationInProgress { get { return _animation != null; } }
		public Image Image { get { return _image; } }
		public IEnumerable<Image> AnimatedImages { get { return new[] { _flyingImage }; } }

		public string ItemId { get { return Item != null ? Item.Item_Id : null; } }

		public void Init(int cellNumber, int cellGroup, AnimationCurve posCurve, AnimationCurve scaleCurve) {
			CellNumber = cellNumber;
			CellGroup = cellGroup;
			_posCurve = posCurve;
			_scaleCurve = scaleCurve;
			_imagePosition = _image.transform.localPosition;
			_flyingImage.gameObject.SetActive(false);
			UpdateView();
		}

		/// <summary>
		/// The same item adds to the stack; another item replaces the stack. A load passes animate
		/// false, so the icon does not pop in.
		/// </summary>
		public void AddItem(ItemInteractive item, int count = 1, bool animate = true) {
			if (item != Item)
				Count = 0;
			Item = item;
			Count += count;
			UpdateView();
			if (animate)
				StartAnimation(Bump());
		}

		/// <summary>
		/// from is a world point of the UI camera. The stack is in the cell at once, so the next
		/// put finds it; the cell stays busy until the icon lands.
		/// </summary>
		public void AddItemToCellAnimated(ItemInteractive item, Vector3 from, int count) {
			AddItem(item, count, false);
			StartAnimation(FlyIn(item, from));
		}

		/// <summary>
		/// With all false one of the stack goes and the rest stays.
		/// </summary>
		public void RemoveItem(bool all = true) {
			if (!all && Count > 1) {
				Count--;
			} else {
				Item = null;
				Count = 0;
			}
			UpdateView();
		}

		public void AnimateUseItem() {
			StartAnimation(UseItem());
		}

		public void PlayItemBumpAnimation() {
			StartAnimation(Bump());
		}

		/// <summary>
		/// Stops the running animation at its end state.
		/// </summary>
		public void ResetItemAnimation() {
			if (_animation != null)
				StopCoroutine(_animation);
			EndAnimation();
		}

		public void SetVibrating(bool value) {
			_vibrating = value;
			_image.transform.localPosition = _imagePosition;
		}

		public void AnimationDescriptionOff() {
			InventoryData.Instance.Description.SetActive(false);
		}

		private void UpdateView() {
			_image.enabled = Item != null;
			_image.sprite = Item != null ? Item.InventoryItemSprite : null;
			_image.material = Item != null ? OccultPyramid.UpdateItemMaterial(Item) : null;
			_count.text = Count > 1 ? Count.ToString() : string.Empty;
		}

		private void ShowFlyingImage(ItemInteractive item, Vector3 position) {
			_flyingImage.sprite = item.InventoryItemSprite;
			_flyingImage.material = OccultPyramid.UpdateItemMaterial(item);
			_flyingImage.transform.position = position;
			_flyingImage.gameObject.SetActive(true);
		}

		private void StartAnimation(IEnumerator animation) {
			ResetItemAnimation();
			_animation = StartCoroutine(animation);
		}

		private void EndAnimation() {
			_animation = null;
			_flyingImage.gameObject.SetActive(false);
			_flyingImage.transform.localScale = Vector3.one;
			_image.transform.localScale = Vector3.one;
		}

		private IEnumerator FlyIn(ItemInteractive item, Vector3 from) {
			ShowFlyingImage(item, from);
			for (float t = 0; t < 1; t += InventoryData.Instance.CellFadeTime) {
				_flyingImage.transform.position = Vector3.LerpUnclamped(from, _image.transform.position, _posCurve.Evaluate(t));
				_flyingImage.transform.localScale = Vector3.one * _scaleCurve.Evaluate(t);
				yield return null;
			}
			EndAnimation();
		}

		/// <summary>
		/// A copy of the icon shrinks away from the cell; the cell keeps its stack.
		/// </summary>
		private IEnumerator UseItem() {
			ShowFlyingImage(Item, _image.transform.position);
			for (float t = 0; t < 1; t += InventoryData.Instance.CellFadeTime) {
				_flyingImage.transform.localScale = Vector3.one * _scaleCurve.Evaluate(1 - t);
				yield return null;
			}
			EndAnimation();
		}

		private IEnumerator Bump() {
			for (float t = 0; t < 1; t += InventoryData.Instance.CellFadeTime) {
				_image.transform.localScale = Vector3.one * _scaleCurve.Evaluate(t);
				yield return null;
			}
			EndAnimation();
		}

		private void Update() {
			if (_vibrating)
				_image.transform.localPosition = _imagePosition +
					new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * _vibrationAmplitude;
		}

		/// <summary>
		/// Shows the description each frame, so it follows a stack taken or dropped under the
		/// mouse. Both buttons go to CellClicked, which tells them apart.
		/// </summary>
		private void OnMouseOver() {
			CurrentlyOver = true;
			if (Item != null) {
				InventoryData.Instance.Description.SetActive(true);
				InventoryData.Instance.DescriptionItemName.text = Item.ItemName;
				InventoryData.Instance.DescriptionText.text = Item.ItemDescription;
			} else {
				AnimationDescriptionOff();
			}
			if (InterfaceManager.Instance.IsBusy)
				return;
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
				InventoryData.Instance.CellClicked(CellNumber);
		}

		private void OnMouseExit() {
			CurrentlyOver = false;
			AnimationDescriptionOff();
		}

		/// <summary>
		/// A hidden page gets no mouse exit and stops its coroutines, so both are settled here.
		/// </summary>
		private void OnDisable() {
			CurrentlyOver = false;
			ResetItemAnimation();
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

namespace LostInBardo {
	public class OccultPoster : MonoBehaviour {
		[SerializeField] Image _image;
		[SerializeField] Sprite _alternativeSprite;

		Material _material;

		public Image Image {get {return _image;}}

		void Awake ()
		{
			// The material is built once, from the sprite assigned at Awake, and freed with the poster.
			_material = _image.material = OccultPyramid.CreateOccultMaterial (_image.sprite, _alternativeSprite);
		}

		void OnDestroy ()
		{
			Destroy (_material);
		}
	}
}

/*
 * Camera image effect that draws fog with a per-camera copy of a material. Each frame it projects
 * a point of interest and a lower height limit into viewport space, passes them to the shader with
 * an intensity and a distance range, and runs three shader passes.
 */
using JetBrains.Annotations;
using LostInBardo;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Fog : MonoBehaviour
{
	[SerializeField]
	private Material _material;

	[SerializeField]
	private Camera _mainCamera;

	[SerializeField]
	private WeakGameObject _poi;

	[SerializeField]
	private Transform _fogLowLimit;

	[SerializeField]
	private float _distanceMax = 1f;

	[SerializeField]
	private float _distanceMin;

	[SerializeField]
	private float _intensity = 1f;

	private Material _materialInstance;

	[UsedImplicitly]
	private void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		var pointOfInterestPos = _mainCamera.WorldToViewportPoint(_poi.GameObject.transform.position);
		_materialInstance.SetVector("_Poi", new Vector4(pointOfInterestPos.x, pointOfInterestPos.y, 0f, 1f));

		var minLimit = _mainCamera.WorldToViewportPoint(_fogLowLimit.position);
		_materialInstance.SetFloat("_MinHeight", minLimit.y);
		_materialInstance.SetFloat("_Intensity", _intensity);
		_materialInstance.SetVector("_Range", new Vector4(_distanceMin, _distanceMax, 0f, 0f));

		// Pass 0 writes into the temporary texture and pass 1 writes back into src, so pass 2 sees
		// both results before drawing to dest.
		var texture = RenderTexture.GetTemporary(src.width, src.height);
		Graphics.Blit(src, texture, _materialInstance, 0);
		Graphics.Blit(texture, src, _materialInstance, 1);
		Graphics.Blit(src, dest, _materialInstance, 2);
		RenderTexture.ReleaseTemporary(texture);
	}

	[UsedImplicitly]
	private void Awake()
	{
		// Property writes go to this copy, leaving the shared material asset unchanged; OnDestroy
		// frees the copy.
		_materialInstance = Instantiate(_material);
	}

	[UsedImplicitly]
	private void OnDestroy()
	{
		DestroyImmediate(_materialInstance);
	}
}

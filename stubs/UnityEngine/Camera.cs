// Stand-in for the Unity engine (UnityEngine): Camera with an orthographic projection over the Screen (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				return UnityHost.LiveObjects(typeof(Camera), false).Cast<Camera>()
					.FirstOrDefault(camera => camera.enabled && camera.CompareTag("MainCamera"));
			}
		}

		/// <summary>
		/// Ignores the camera's rotation and always projects orthographically over the whole
		/// screen, whereas Unity uses the camera's rotation, projection mode and viewport.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var viewport = new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
			return ViewportToWorld(viewport);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var viewport = WorldToViewportPoint(position);
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var center = transform.position;
			float height = 2f * orthographicSize, width = height * aspect;
			return new Vector3((position.x - center.x) / width + 0.5f, (position.y - center.y) / height + 0.5f, position.z - center.z);
		}

		Vector3 ViewportToWorld(Vector3 viewport)
		{
			var center = transform.position;
			float height = 2f * orthographicSize, width = height * aspect;
			return new Vector3(center.x + (viewport.x - 0.5f) * width, center.y + (viewport.y - 0.5f) * height, center.z + viewport.z);
		}
	}
}

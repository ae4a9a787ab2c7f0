// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, sprites, textures, lights and graphics settings as plain holders (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material _material;

		/// <summary>This renderer's material (a blank one until set).</summary>
		public Material material
		{
			get { if ((object)_material == null) _material = new Material((Shader)null); return _material; }
			set { _material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		/// <summary>Every shader is taken to be in the build: the same object for a name while it lives.</summary>
		public static Shader Find(string name)
		{
			if (!_shaders.TryGetValue(name, out Shader shader) || shader == null) {
				shader = new Shader { name = name };
				_shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, object> _properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }

		public void SetFloat(string name, float value) => _properties[name] = value;
		public void SetVector(string name, Vector4 value) => _properties[name] = value;
		public void SetColor(string name, Color value) => _properties[name] = value;
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

		public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public class Sprite : Object
	{
		/// <summary>A blank sprite: a 1x1 texture holding it wholly.</summary>
		public Sprite()
		{
			texture = new Texture2D(1, 1);
			rect = new Rect(0f, 0f, 1f, 1f);
		}

		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	/// <summary>Nothing is drawn: Blit does nothing.</summary>
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public static class QualitySettings
	{
		public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static int GetQualityLevel() => 5;
	}

	/// <summary>Nothing is drawn: the drawing calls do nothing.</summary>
	public static class Gizmos
	{
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public class GUIContent
	{
	}
}

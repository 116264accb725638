// Stand-in for the Unity engine's components and assets (UnityEngine): cameras, meshes,
// renderers, materials, textures, fonts, animation and the asset loaders. Called members only.
// Nothing is drawn: meshes keep the vertices, UVs and colours the game builds, so a host can read
// back what a frame shows. Resources.Load reads files from the folder Resources.Root names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Most members only keep what is set on them: ReadPixels, Apply and RequestCharactersInTexture
	/// do nothing, and the asset loaders read loose files or give null.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float fieldOfView { get; set; } = 60f;
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; }
		public bool useOcclusionCulling { get; set; }
		/// <summary>
		/// This is the screen size whatever the rect, unlike Unity, whose pixel size follows the
		/// camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public Matrix4x4 worldToCameraMatrix { get; set; } = Matrix4x4.identity;
		public static Camera main { get; set; }

		// A plain perspective projection of the camera's own transform, enough for the points the
		// game converts (3D lines and markers).
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Inv(transform.rotation) * (p - transform.position);
			if (orthographic)
			{
				float aspect = (float)pixelWidth / pixelHeight;
				return new Vector3(0.5f + local.x / (2 * orthographicSize * aspect), 0.5f + local.y / (2 * orthographicSize), local.z);
			}
			float t = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
			float a = (float)pixelWidth / pixelHeight;
			float z = local.z == 0 ? 1e-5f : local.z;
			return new Vector3(0.5f + local.x / (z * t * a) / 2, 0.5f + local.y / (z * t) / 2, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 local;
			if (orthographic)
			{
				float aspect = (float)pixelWidth / pixelHeight;
				local = new Vector3((v.x - 0.5f) * 2 * orthographicSize * aspect, (v.y - 0.5f) * 2 * orthographicSize, v.z);
			}
			else
			{
				float t = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
				float a = (float)pixelWidth / pixelHeight;
				local = new Vector3((v.x - 0.5f) * 2 * v.z * t * a, (v.y - 0.5f) * 2 * v.z * t, v.z);
			}
			return transform.position + transform.rotation * local;
		}

		static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		readonly List<int[]> subMeshes = new List<int[]>();
		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1); }
		}
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; subMeshes.Clear(); }
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= subMeshCount) subMeshCount = submesh + 1;
			subMeshes[submesh] = (int[])triangles.Clone();
		}
		/// <summary>
		/// Gives the stored array itself, so writing to it changes the mesh, unlike Unity, which
		/// returns a copy.
		/// </summary>
		public int[] GetTriangles(int submesh) { return subMeshes[submesh]; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		public Material[] materials { get { return _materials; } set { _materials = value ?? new Material[0]; } }
		/// <summary>
		/// Gives the shared first material, where Unity's getter first gives the renderer its own
		/// copy.
		/// </summary>
		public Material material { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
		public bool receiveShadows { get; set; }
		public bool castShadows { get; set; }
		public bool enabled { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
		public Rendering.LightProbeUsage lightProbeUsage { get; set; }
		public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, where Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public static class ImageConversion
	{
		// Reads the size from a PNG's IHDR or a JPEG's SOF header; the pixels are not needed.
		public static bool LoadImage(Texture2D tex, byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 8 < data.Length;)
				{
					if (data[i] != 0xFF) return false;
					int m = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
					if (m >= 0xC0 && m <= 0xC3) { tex.height = (data[i + 5] << 8) | data[i + 6]; tex.width = (data[i + 7] << 8) | data[i + 8]; return true; }
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public struct CharacterInfo
	{
		public int index;
		public float width;
		public Rect vert;
		public Rect uv;
		public bool flipped;
	}

	/// <summary>
	/// A fixed-width font: half-width characters advance half the size, the rest the whole size.
	/// Each character gets its own UV cell (code % 256, code / 256 on a 256×256 grid), so what is
	/// drawn with it can be read back from a mesh's UVs. Its atlas is named "Font Texture", as
	/// Unity names a dynamic font's texture.
	/// </summary>
	public class Font : Object
	{
		public Material material { get; set; }
		public int fontSize { get; set; } = 20;
		public int ascent { get; set; } = 18;

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			float w = ch < 0x100 || (ch >= 0xFF61 && ch <= 0xFF9F) ? fontSize / 2 : fontSize;
			info = new CharacterInfo
			{
				index = ch,
				width = w,
				vert = new Rect(0, ascent, w, -fontSize),
				uv = new Rect((ch % 256) / 256f, (ch / 256) / 256f, 1 / 512f, 1 / 512f),
				flipped = false,
			};
			// Always true here, where Unity gives false for a character not yet in the font
			// texture.
			return true;
		}

		public void RequestCharactersInTexture(string characters) { }

		/// <summary>Reads back the character a glyph's UV cell stands for.</summary>
		public static char CharOfUV(float u, float v)
		{
			return (char)((int)Math.Round(v * 256 - 0.25f) * 256 + (int)Math.Round(u * 256 - 0.25f));
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class GUITexture : Behaviour
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public static class Resources
	{
		/// <summary>The folder the game's resources are read from (the Unity project's Resources folder).</summary>
		public static string Root = "Resources";

		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };

		public static Object Load(string path)
		{
			string file = Path.Combine(Root, path);
			foreach (string e in imageExt)
			{
				if (!File.Exists(file + e)) continue;
				Texture2D tex = new Texture2D(0, 0) { name = Path.GetFileName(path) };
				ImageConversion.LoadImage(tex, File.ReadAllBytes(file + e));
				return tex;
			}
			if (File.Exists(file + ".fontsettings"))
			{
				Font f = new Font { name = Path.GetFileName(path) };
				foreach (string line in File.ReadAllLines(file + ".fontsettings"))
				{
					string[] kv = line.Split('=');
					if (kv.Length != 2) continue;
					if (kv[0].Trim() == "size") f.fontSize = int.Parse(kv[1]);
					if (kv[0].Trim() == "ascent") f.ascent = int.Parse(kv[1]);
				}
				f.material = new Material(Shader.Find("Font")) { mainTexture = new Texture2D(256, 256) { name = "Font Texture" } };
				return f;
			}
			foreach (string e in new[] { ".bytes", ".txt", "" })
				if (File.Exists(file + e)) return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file + e) };
			return null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// Always null here, so no bundle ever loads.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) { return null; }
		public Object LoadAsset(string name) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum LightProbeUsage { Off, BlendProbes }
	public enum ReflectionProbeUsage { Off, BlendProbes }
}

namespace UnityEngine
{
	// Named by a using alias in the game; nothing of it is called.
	public static class Graphics { }
}

// Stand-in for the Unity engine: renderers, meshes, materials, camera, lights and particles; they keep state and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		bool instanced;
		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
		/// <summary>
		/// This box is centred on the transform position and takes the lossy scale as its size, as
		/// if every renderer were a unit cube. Unity's bounds enclose the actual mesh in world
		/// space, rotation included.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; } }
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; instanced = false; } }
		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (!instanced)
				{
					if (mats.Length == 0) mats = new Material[] { new Material((Shader)null) };
					for (int i = 0; i < mats.Length; i++) if (mats[i] != null) { var m = new Material(mats[i]); m.name = mats[i].name + " (Instance)"; mats[i] = m; }
					instanced = true;
				}
				return mats[0];
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class TrailRenderer : Renderer { }
	public sealed class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public sealed class Mesh : Object
	{
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		/// <summary>
		/// Only channels 0 and 1 are kept here, so any other channel reads as an empty list and
		/// SetUVs drops it; Unity also stores the higher UV channels.
		/// </summary>
		public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(channel == 0 ? uv : channel == 1 ? uv2 : new Vector2[0]); }
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else if (channel == 1) uv2 = uvs.ToArray(); }
	}

	public sealed class Shader : Object { }

	// Properties by name; "_Color" and "_MainTex" back color and mainTexture.
	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; props = new Dictionary<string, object>(source.props); }
		public Shader shader { get; set; }

		T Get<T>(string key, T fallback) => props.TryGetValue(key, out var v) && v is T t ? t : fallback;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public void SetColor(string name, Color value) => props[name] = value;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetTexture(string name, Texture value) => props[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetTextureOffset(string name, Vector2 value) => props[name + "#offset"] = value;
		public Vector2 GetTextureOffset(string name) => Get(name + "#offset", Vector2.zero);
		public void SetTextureScale(string name, Vector2 value) => props[name + "#scale"] = value;
		public Vector2 GetTextureScale(string name) => Get(name + "#scale", Vector2.one);
	}

	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public sealed class Camera : Behaviour
	{
		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public float farClipPlane { get; set; } = 1000f;
		/// <summary>
		/// This is read-only here and always the screen's width over its height, whereas Unity's
		/// Camera.aspect can also be set.
		/// </summary>
		public float aspect => (float)Screen.width / Screen.height;
		public DepthTextureMode depthTextureMode { get; set; }
	}

	public enum LightShadows { None, Hard, Soft }
	public sealed class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
	}
	public sealed class LensFlare : Behaviour { }

	// No particles are simulated: the system is alive while it plays.
	public sealed class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying => playing;
		public bool enableEmission { get; set; } = true;
		public float startSize { get; set; } = 1f;
		IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		public void Play() => Play(true);
		public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) p.playing = true; }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { foreach (var p in Tree(withChildren)) p.playing = false; }
		public bool IsAlive(bool withChildren) => Tree(withChildren).Any(p => p.playing);
	}
}

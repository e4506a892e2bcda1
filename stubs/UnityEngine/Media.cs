// Stand-in for Unity's rendering, sound, animation and particles. Nothing is drawn or heard: each
// only keeps its state (what plays, what is shown, colours, particles) for the game to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Mesh : Object { }

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
		public Texture mainTexture;
		/// <summary>
		/// Always one pass here, and SetPass always reports success without doing anything, whereas
		/// in Unity both depend on the shader.
		/// </summary>
		public int passCount { get { return 1; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public bool HasProperty(string propertyName) { return colors.ContainsKey(propertyName); }
		public Color GetColor(string propertyName)
		{
			Color c;
			colors.TryGetValue(propertyName, out c);
			return c;
		}
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public bool SetPass(int pass) { return true; }
		internal Material Clone()
		{
			var m = (Material)MemberwiseClone();
			m.colors = new Dictionary<string, Color>(colors);
			return m;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[] { new Material() };
		internal bool instanced;

		/// <summary>
		/// Only the enabled flag and the object's own active flag count here, unlike Unity, where
		/// this is true only while some camera renders the object.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.active; } }

		/// <summary>As in Unity, the first use gives this renderer its own copies of its materials.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced) {
					instanced = true;
					sharedMaterials = Array.ConvertAll(sharedMaterials, m => m.Clone());
				}
				return (Material[])sharedMaterials.Clone();
			}
			set { sharedMaterials = value; instanced = true; }
		}

		public Material material { get { return materials[0]; } set { materials = new[] { value }; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public static class Graphics
	{
		/// <summary>
		/// Draws nothing, unlike Unity, and the same holds for the Gizmos calls below.
		/// </summary>
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		public static Camera main
		{
			get
			{
				foreach (var g in GameObject.FindGameObjectsWithTag("MainCamera")) {
					var cam = g.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		/// <summary>A perspective ray through a screen point (pixels, y up) from the field of view and the screen size.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float aspect = (float)Screen.width / Screen.height;
			var local = new Vector3((2 * position.x / Screen.width - 1) * tan * aspect, (2 * position.y / Screen.height - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class Projector : Behaviour
	{
		public float orthographicSize = 1;
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float maxVolume = 1;
		public bool loop;
		float startedAt = float.NaN;

		/// <summary>Playing from Play until Stop, or until its clip's length of real time has passed.</summary>
		public bool isPlaying
		{
			get
			{
				if (float.IsNaN(startedAt))
					return false;
				return loop || clip == null || Time.realtimeSinceStartup - startedAt < clip.length;
			}
		}

		public void Play() { startedAt = Time.realtimeSinceStartup; }
		public void Stop() { startedAt = float.NaN; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Animation : Behaviour
	{
		string current;
		List<string> queued = new List<string>();
		public bool IsPlaying(string name) { return current == name; }
		public bool Play() { current = current ?? "default"; return true; }
		public bool Play(string animation) { current = animation; queued.Clear(); return true; }
		/// <summary>
		/// Does nothing here. CrossFade switches at once with no blend, and CrossFadeQueued only
		/// records the name, which is never played, unlike Unity.
		/// </summary>
		public void Rewind() { }
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFadeQueued(string animation) { queued.Add(animation); }
	}

	public class AnimationEvent
	{
		public string functionName;
	}

	public struct Particle
	{
		public Vector3 position;
		public Color color;
		public float energy;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		Particle[] current = new Particle[0];
		public int particleCount { get { return current.Length; } }
		public Particle[] particles { get { return (Particle[])current.Clone(); } set { current = (Particle[])value.Clone(); } }
		public void Emit(int count)
		{
			var more = new Particle[current.Length + count];
			current.CopyTo(more, 0);
			for (int i = current.Length; i < more.Length; i++)
				more[i] = new Particle { position = transform.position, color = Color.white, energy = 1 };
			current = more;
		}
	}
}

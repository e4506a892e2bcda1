using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, as in Unity, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene holding a Hub and a Globals, as every level does.</summary>
public abstract class SceneTest
{
	protected SceneTest()
	{
		Host.Reset();
		New<Hub>("Hub");
		New<Globals>("Globals");
	}

	protected static T New<T>(string name, Vector3 position = default(Vector3)) where T : Component
	{
		var g = new GameObject(name);
		g.transform.position = position;
		return g.AddComponent<T>();
	}

	protected static BoxCollider Box(string name, Vector3 position, Vector3 size, bool trigger = false)
	{
		var box = New<BoxCollider>(name, position);
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	protected static BoxCollider Ground() { return Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100)); }

	protected static GUIStyle Style() { return new GUIStyle { normal = { background = new Texture2D(200, 50) } }; }

	protected static AudioClip[] Clips(params string[] names) { return names.Select(n => new AudioClip(n, 1)).ToArray(); }

	/// <summary>Clicks the centre of the button last drawn with this style, then runs that frame.</summary>
	protected static void Click(GUIStyle style)
	{
		var r = Host.Buttons.Last(b => b.style == style).rect;
		Host.Click(new Vector2(r.center.x, Screen.height - r.center.y));
		Host.Frame(0.02f);
	}

	protected static void Press(string button)
	{
		Host.Hold(button);
		Host.Frame(0.02f);
		Host.Release(button);
		Host.Frame(0.02f);
	}

	/// <summary>The player as the levels hold one, on the ground, with the main camera following it.</summary>
	protected static PlayerMovement Player(Vector3 position = default(Vector3))
	{
		Ground();
		var player = new GameObject("Player") { tag = "Player" };
		player.transform.position = position;
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>();
		var girl = new GameObject("Girl");
		girl.AddComponent<SkinnedMeshRenderer>();
		girl.AddComponent<Animation>();
		girl.transform.parent = player.transform;
		var demon = new GameObject("Demon");
		demon.AddComponent<SkinnedMeshRenderer>();
		demon.transform.parent = player.transform;
		var shadow = new GameObject("BlobShadow");
		shadow.AddComponent<Projector>();
		shadow.transform.parent = player.transform;
		var looks = player.AddComponent<AnimationGirl>();
		looks.girlContainer = girl;
		looks.demonContainer = demon;
		player.AddComponent<PlayerDead>();
		player.AddComponent<DemonCorals>().coralPrefab = Host.Prefab(CoralPrefab());
		var movement = player.AddComponent<PlayerMovement>();
		movement.highlight = player.AddComponent<Light>();

		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.position = position + new Vector3(0, 15, -8);
		cam.transform.LookAt(position);
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraFollow>();
		cam.AddComponent<PlaneWeave>().detectiveModeMaterial = new Material();
		return movement;
	}

	protected static GameObject CoralPrefab()
	{
		var coral = new GameObject("Coral");
		coral.AddComponent<MeshFilter>();
		coral.AddComponent<MeshRenderer>();
		coral.AddComponent<Animation>();
		coral.AddComponent<Coral>().animatedScale = Vector3.one;
		return coral;
	}

	/// <summary>Points the mouse at a world point on the ground, through the main camera.</summary>
	protected static void MouseAt(Vector3 world)
	{
		var cam = Camera.main.transform;
		var local = Quaternion.Inverse(cam.rotation) * (world - cam.position);
		float tan = Mathf.Sin(30 * Mathf.Deg2Rad) / Mathf.Sin(60 * Mathf.Deg2Rad);
		float aspect = (float)Screen.width / Screen.height;
		Input.mousePosition = new Vector3((local.x / local.z / tan / aspect + 1) * Screen.width / 2, (local.y / local.z / tan + 1) * Screen.height / 2, 0);
	}
}

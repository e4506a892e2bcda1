/*
 * Builds the two levels in code, each builder registered under the level name that Host.Load and
 * level changes look up. New, Box and Art are the shared helpers the builders use to make objects,
 * colliders and art. Player also lays the ground and makes the camera that follows the player, so
 * Plateau places only the level's own pieces around it.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// The two levels the game loads, built in code with only the objects the scripts look up or need,
/// and blank placeholder art.
/// </summary>
public static class Levels
{
	public static void Register()
	{
		Host.RegisterLevel("MainMenu2", MainMenu);
		Host.RegisterLevel("plateau_2", Plateau);
	}

	/// <summary>
	/// Returns a component of T the new object already carries, otherwise adds one, so callers can
	/// ask for any component type.
	/// </summary>
	public static T New<T>(string name, Vector3 position = default(Vector3)) where T : Component
	{
		var g = new GameObject(name);
		g.transform.position = position;
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	public static BoxCollider Box(string name, Vector3 position, Vector3 size, bool trigger = false)
	{
		var box = New<BoxCollider>(name, position);
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// A 200 by 200 slab one unit thick centred at y -0.5, so its top face lies at y 0, where the
	/// other pieces stand.
	/// </summary>
	public static BoxCollider Ground() { return Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200)); }

	/// <summary>
	/// JukeBox finds clips by name, so these names must match the ones its callers play.
	/// </summary>
	public static AudioClip[] Clips(params string[] names) { return names.Select(n => new AudioClip(n, 1)).ToArray(); }

	/// <summary>Gives every texture and button style of a script a blank placeholder, as its art.</summary>
	public static T Art<T>(T script) where T : Component
	{
		// Only public fields are filled. Each GUIStyle gets its own instance, so
		// Host.Click(GUIStyle) can tell buttons apart by style.
		foreach (var f in typeof(T).GetFields())
			if (f.FieldType == typeof(Texture2D))
				f.SetValue(script, new Texture2D(256, 64));
			else if (f.FieldType == typeof(GUIStyle))
				f.SetValue(script, new GUIStyle { normal = { background = new Texture2D(256, 64) } });
		return script;
	}

	public static void MainMenu()
	{
		New<Globals>("Globals");
		New<Camera>("Main Camera").tag = "MainCamera";
		var menu = New<JukeBox>("Menu");
		menu.clips = Clips("music_menu", "MenuHighlight");
		var slides = Art(menu.gameObject.AddComponent<MainMenu>());
		// Each slideshow array holds one entry per slide, two here, and all of them are kept the
		// same length.
		slides.images = new[] { new Texture2D(1920, 1080), new Texture2D(1920, 1080) };
		slides.duration = new[] { 6f, 6f };
		slides.startZoom = new[] { 1f, 1.1f };
		slides.endZoom = new[] { 1.2f, 1f };
		slides.location = new[] { Vector2.zero, Vector2.zero };
		slides.push = new[] { new Vector2(-0.1f, 0), new Vector2(0, -0.05f) };
		slides.blendIn = new[] { 1f, 1f };
		slides.blendOut = new[] { 1f, 1f };
		slides.overlap = new[] { 1f, 1f };
		Art(menu.gameObject.AddComponent<MainMenuButtonPanel>());
		Art(menu.gameObject.AddComponent<CustomCursor>());
	}

	public static void Plateau()
	{
		New<Hub>("Hub");
		New<Globals>("Globals");
		var player = Player(Vector3.zero);
		New<BackgroundMusicController>("Music").audio.clip = new AudioClip("music_level", 120);
		var pause = New<JukeBox>("GameMenu");
		pause.clips = Clips("MenuHighlight", "MenuLoop");
		Art(pause.gameObject.AddComponent<GameMenu>());

		// With size 2 and its centre raised by one, the trigger spans y 0 to 2, standing on the
		// ground at z 6.
		var checkpoint = Box("Checkpoint", new Vector3(0, 0, 6), new Vector3(2, 2, 2), true);
		checkpoint.center = Vector3.up;
		checkpoint.gameObject.AddComponent<Checkpoint>();

		var button = PressureButton(new Vector3(0, 0.1f, 12));
		// Standing on the button switches the fan at x 8, six units to its side.
		button.activations = new Activateable[] { Fan(new Vector3(8, 0, 12)) };
	}

	/// <summary>A fan blowing along +z: its wind is a trigger child, which reaches to the wind's own child.</summary>
	public static FanBlow Fan(Vector3 position)
	{
		var fan = new GameObject("Fan");
		fan.transform.position = position;
		// The centre sits 3 ahead of the fan and the box is 6 deep, so the wind spans z from the
		// fan to 6 ahead, and WindEnd marks that far edge.
		var wind = Box("Wind", position + new Vector3(0, 1, 3), new Vector3(2, 2, 6), true);
		wind.transform.parent = fan.transform;
		var end = new GameObject("WindEnd");
		end.transform.position = position + new Vector3(0, 0, 6);
		end.transform.parent = wind.transform;
		var blow = wind.gameObject.AddComponent<FanBlow>();
		blow.steam = fan.AddComponent<ParticleEmitter>();
		return blow;
	}

	public static PressureButton PressureButton(Vector3 position)
	{
		// Centred at y 0.1 with height 0.2, the button spans y 0 to 0.2 on the ground.
		var button = Box("PressureButton", position, new Vector3(2, 0.2f, 2));
		button.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		button.gameObject.AddComponent<MeshRenderer>().sharedMaterials[0].SetColor("_Emmisive", Color.black);
		return button.gameObject.AddComponent<PressureButton>();
	}

	/// <summary>The player as the levels hold one, on the ground, with the main camera following it.</summary>
	public static PlayerMovement Player(Vector3 position)
	{
		Ground();
		var player = new GameObject("Player") { tag = "Player" };
		player.transform.position = position;
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>();
		var girl = New<SkinnedMeshRenderer>("Girl").gameObject;
		girl.AddComponent<Animation>();
		girl.transform.parent = player.transform;
		var demon = New<SkinnedMeshRenderer>("Demon").gameObject;
		demon.transform.parent = player.transform;
		New<Projector>("BlobShadow").transform.parent = player.transform;
		var looks = player.AddComponent<AnimationGirl>();
		looks.girlContainer = girl;
		looks.demonContainer = demon;
		player.AddComponent<SpiritMaterialHandler>();
		player.AddComponent<PlayerDead>();
		// Host.Prefab takes the coral out of the scene, so it serves only as the original
		// DemonCorals clones.
		player.AddComponent<DemonCorals>().coralPrefab = Host.Prefab(Coral());
		var movement = player.AddComponent<PlayerMovement>();
		movement.highlight = player.AddComponent<Light>();

		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		// CameraFollow keeps this starting offset of (0, 15, -8) from the player as it follows.
		cam.transform.position = position + new Vector3(0, 15, -8);
		cam.transform.LookAt(position);
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraFollow>();
		cam.AddComponent<PlaneWeave>().detectiveModeMaterial = new Material();
		return movement;
	}

	public static GameObject Coral()
	{
		var coral = New<MeshFilter>("Coral").gameObject;
		coral.AddComponent<MeshRenderer>();
		coral.AddComponent<Animation>();
		coral.AddComponent<Coral>().animatedScale = Vector3.one;
		return coral;
	}
}

using UnityEngine;
using Xunit;

// The engine's state is static, as in Unity, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Counts what it is told, as a door or a lamp in a level would act on it.</summary>
public class Switch : Activateable
{
	public int on, off;
	public float value = -1;
	public override void Activate() { on++; }
	public override void Deactivate() { off++; }
	public override void AdjustValue(float x) { value = x; }
}

/// <summary>
/// Each test starts from an empty scene holding a Hub and a Globals, as every level does, and builds
/// on it with the start's level pieces.
/// </summary>
public abstract class SceneTest
{
	protected SceneTest()
	{
		Host.Reset();
		New<Hub>("Hub");
		New<Globals>("Globals");
	}

	protected static T New<T>(string name, Vector3 position = default(Vector3)) where T : Component { return Levels.New<T>(name, position); }

	protected static BoxCollider Box(string name, Vector3 position, Vector3 size, bool trigger = false) { return Levels.Box(name, position, size, trigger); }

	protected static BoxCollider Ground() { return Levels.Ground(); }

	/// <summary>A gear turning about y, drawn, and a kinematic body when it is a platform.</summary>
	protected static CogTurner Gear(string name, float speed, float radius = 1, bool platform = false)
	{
		var gear = Box(name, Vector3.zero, new Vector3(radius * 2, 0.5f, radius * 2));
		gear.gameObject.AddComponent<MeshRenderer>();
		if (platform)
			gear.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		var cog = gear.gameObject.AddComponent<CogTurner>();
		cog.turnSpeed = speed;
		cog.radius = radius;
		return cog;
	}

	protected static PlayerMovement Player(Vector3 position = default(Vector3)) { return Levels.Player(position); }

	/// <summary>Starts over from a level as the game loads it.</summary>
	protected static void Level(string name)
	{
		Host.Reset();
		Levels.Register();
		Host.Load(name);
		Host.Frame(0.02f);
	}

	protected static T Find<T>() where T : Object { return (T)Object.FindObjectsOfType(typeof(T))[0]; }

	/// <summary>Clicks a button of the last frame, then runs that frame and the next, which shows the result.</summary>
	protected static void Click(GUIStyle style)
	{
		Host.Click(style);
		Host.Frame(0.02f);
		Host.Frame(0.02f);
	}

	protected static bool Drew(Texture texture) { return System.Linq.Enumerable.Any(Host.Drawn, d => d.texture == texture); }

	protected static AudioSource Source(Component owner, string clip) { return System.Linq.Enumerable.Single(owner.GetComponents<AudioSource>(), s => s.clip.name == clip); }

	protected static void Press(string button)
	{
		Host.Hold(button);
		Host.Frame(0.02f);
		Host.Release(button);
		Host.Frame(0.02f);
	}

	/// <summary>Holds Morph through smoke, then lets go until the demon stands.</summary>
	protected static void MorphToDemon()
	{
		Host.Hold("Morph");
		Host.Run(0.8f);
		Host.Release("Morph");
		Host.Run(0.8f);
	}
}

/*
 * Scene tests for coral grown by the demon form, gears that coral slows and breaks, reactables,
 * the soul battery and its lightning, the boss sequence and a footstep event. Each test builds a
 * small scene from boxes and components with the SceneTest helpers. It then holds or releases
 * named buttons and advances simulated time with Host.Run and Host.Frame. Finally it asserts on
 * component state, so the time spans passed to Host.Run are the timing rules under test. Several
 * tests morph the player to the demon and hold Activate, so what gets coral depends on where the
 * demon's aim hits the geometry.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CoralTests : SceneTest
{
	/// <summary>
	/// Sits at the top of a chain and only counts the add and remove calls that reach it, which
	/// shows that a lower CoralActivate passes each one upward.
	/// </summary>
	class Chain : CoralActivate
	{
		public int added, removed;
		public override void CoralAdded(Coral c) { added++; }
		public override void CoralRemoved(Coral c) { removed++; }
	}

	/// <summary>
	/// Passing true includes inactive children, so corals that have shrunk away and been switched
	/// off are still found and counted.
	/// </summary>
	static Coral[] Corals(Component on) { return on.GetComponentsInChildren<Coral>(true); }

	[Fact]
	public void TheDemonGrowsCoralWhereItAimsThatReportsUpItsChainAndShrinksAway()
	{
		var player = Player();
		// The wall is 1 deep around z 3, so its near face is at z 2.5, where the demon's hit is
		// expected.
		var wall = Box("Wall", new Vector3(0, 1, 3), new Vector3(4, 2, 1));
		var chain = New<Chain>("Chain");
		// The wall's own CoralActivate receives the corals, and pointing its parent at chain is
		// what makes chain.added and chain.removed move.
		wall.gameObject.AddComponent<CoralActivate>().parentCoralActivate = chain;
		MorphToDemon();
		Host.Hold("Activate");
		Host.Run(0.5f);
		var hit = player.GetComponent<DemonCorals>().hit.Value;
		Assert.Same(wall, hit.collider);
		Assert.Equal(2.5f, hit.point.z, 3);
		var corals = Corals(wall);
		// Corals land about every tenth of a second while Activate is held, so half a second gives
		// about five, give or take one for frame timing.
		Assert.InRange(corals.Length, 4, 6);
		Assert.All(corals, c => Assert.Same(wall.GetComponent<CoralActivate>(), c.coralActivate));
		Assert.Equal(corals.Length, chain.added);
		Host.Release("Activate");
		// 3.6 s after release the newest coral is still active and no removal has been reported;
		// by 5.1 s every coral is inactive and each add has a matching remove.
		Host.Run(3.6f);
		Assert.True(corals.Last().gameObject.active);
		Assert.Equal(0, chain.removed);
		Host.Run(1.5f);
		Assert.Equal(chain.added, chain.removed);
		Assert.All(corals, c => Assert.False(c.gameObject.active));
	}

	[Fact]
	public void CoralOnAGearSlowsItAndBreaksItAtTheThresholdFiringOnce()
	{
		Player();
		var gear = Box("Gear", new Vector3(0, 1, 4.5f), new Vector3(2, 2, 1)).gameObject;
		gear.AddComponent<MeshRenderer>();
		var turner = gear.AddComponent<CogTurner>();
		var breaker = gear.AddComponent<CogDisablerRandom>();
		// With four corals needed, 0.2 s of aiming leaves the gear slowed but still turning, while
		// 0.6 s lands enough to break it.
		breaker.coralsNeededToBreak = 4;
		var door = New<Switch>("Door");
		breaker.activateables = new Activateable[] { door };
		MorphToDemon();
		Host.Hold("Activate");
		Host.Run(0.2f);
		Assert.InRange(turner.TurnSpeed, 1, 359);
		Host.Run(0.4f);
		Host.Release("Activate");
		// The door fires once at the break, and a further second shows the rotation frozen and no
		// second activation.
		Host.Run(0.3f);
		Assert.Equal(1, door.on);
		var pose = gear.transform.rotation;
		Host.Run(1);
		Assert.Equal(pose, gear.transform.rotation);
		Assert.Equal(1, door.on);
	}

	[Fact]
	public void AReactableIsHandedToTheDemonWhileItIsInsideAndADemon()
	{
		var player = Player();
		// Off the demon's forward line, so only aiming at the reactable hits its core.
		var reactable = Box("Reactable", new Vector3(1.5f, 1, 3), new Vector3(4, 2, 6), true).gameObject.AddComponent<DemonReactable>();
		var core = Box("Core", new Vector3(1.5f, 1, 3), Vector3.one);
		core.transform.parent = reactable.transform;
		Host.Hold("Activate");
		Host.Run(0.2f);
		Assert.False(reactable.ActivatedByDemon);
		MorphToDemon();
		Host.Run(0.2f);
		Assert.True(reactable.IsActivatable);
		Assert.True(reactable.ActivatedByDemon);
		var hit = player.GetComponent<DemonCorals>().hit.Value;
		Assert.Same(core, hit.collider);
		Assert.Equal(2.5f, hit.point.z, 3);
		// No time passes before this check, so IsActivatable must follow the player's facing at
		// the moment it is read.
		player.transform.LookAt(new Vector3(0, 0, -5));
		Assert.False(reactable.IsActivatable);
		// The reactable spans x -0.5 to 3.5 and z 0 to 6, so z -10 is outside it and the origin is
		// inside.
		player.transform.position = new Vector3(0, 0, -10);
		Host.Run(0.1f);
		Assert.False(reactable.ActivatedByDemon);
		player.transform.position = Vector3.zero;
		Host.Run(0.1f);
		Assert.True(reactable.ActivatedByDemon);
		Host.Hold("Morph");
		Host.Run(0.1f);
		Assert.False(reactable.ActivatedByDemon);
	}

	[Fact]
	public void DemonCoralOnARockGrowsAClusterOverItsSurfaceForFiveSecondsOneAtATime()
	{
		Player();
		var rock = Box("Rock", new Vector3(0, 1, 3), new Vector3(2, 2, 2)).gameObject.AddComponent<GrowCorals>();
		rock.coralPrefab = Host.Prefab(Levels.Coral());
		MorphToDemon();
		// The demon's coral lands every tenth of a second; each asks for a cluster, and one grows.
		Host.Hold("Activate");
		Host.Run(1);
		Host.Release("Activate");
		// The rock's faces are 1 from its center, so the 0.8 to 1.6 band keeps every cluster coral
		// on or close to its surface.
		Assert.InRange(Corals(rock).Length, 250, 270);
		Assert.All(Corals(rock), c => Assert.InRange(Vector3.Distance(c.transform.position, rock.transform.position), 0.8f, 1.6f));
		// Growth stops once the five seconds are over: the count taken at 5.5 s is unchanged a
		// second later.
		Host.Run(4.5f);
		int all = Corals(rock).Length;
		Host.Run(1);
		Assert.Equal(all, Corals(rock).Length);
		Host.Hold("Activate");
		Host.Run(0.1f);
		// More than one new coral in 0.1 s means a new Activate starts a fresh cluster, not only
		// the demon's own coral.
		Assert.True(Corals(rock).Length > all + 1);
	}

	[Fact]
	public void MarkersAndTheGirlsSpiritMaterialGlowWithTheWeaveAndABrokenGearsMarkerFades()
	{
		var player = Player();
		var gear = Gear("Gear", 90);
		gear.renderer.sharedMaterials = new[] { new Material(), new Material() };
		gear.gameObject.AddComponent<DetectiveModeMarker>();
		var weave = Camera.main.GetComponent<PlaneWeave>();
		// With green at 1, a marked material's green channel equals WeaveFactor, and the girl's
		// second material gets half of it.
		weave.color = new Color(0, 1, 1, 1);
		var girl = player.GetComponent<AnimationGirl>().girlContainer.renderer;
		float low = 1, high = 0;
		for (int i = 0; i < 200; i++) {
			Host.Frame(0.02f);
			low = Mathf.Min(low, weave.WeaveFactor);
			high = Mathf.Max(high, weave.WeaveFactor);
			// Within a frame's drift: the girl's material may read the weave before it updates.
			Assert.Equal(weave.WeaveFactor, gear.renderer.materials[1].color.g, 0.01f);
			Assert.Equal(weave.WeaveFactor * 0.5f, girl.materials[1].color.g, 0.01f);
		}
		Assert.True(high - low > 0.1f);
		Assert.InRange(low, 0, 1);
		Assert.InRange(high, 0, 1);
		gear.Break();
		Host.Run(1.1f);
		Assert.Equal(0, gear.renderer.materials[1].color.g);
		// A marker that comes later glows too.
		var late = New<MeshRenderer>("Marked");
		late.sharedMaterials = new[] { new Material(), new Material() };
		late.gameObject.AddComponent<DetectiveModeMarker>();
		var spawner = New<Spawner>("Dispenser");
		spawner.prefab = Host.Prefab(late.gameObject);
		spawner.Activate();
		Host.Frame(0.02f);
		// Instantiate gives the copy a (Clone) suffix, which sets it apart from the source object
		// that also carries a marker.
		var copy = Object.FindObjectsOfType(typeof(DetectiveModeMarker)).Single(m => m.name == "Marked(Clone)");
		Assert.Equal(weave.WeaveFactor, ((Component)copy).renderer.materials[1].color.g, 0.01f);
	}

	/// <summary>
	/// Builds a soul battery in a 4 by 2 by 4 volume at z 3, with a lightning bolt parented under
	/// it; the bolt's tint starts white so that its alpha fade can be measured.
	/// </summary>
	static SoulBatteryController Soul(out LightningBolt bolt)
	{
		var soul = Box("Soul", new Vector3(0, 1, 3), new Vector3(4, 2, 4), true).gameObject.AddComponent<SoulBatteryController>();
		soul.gameObject.AddComponent<Animation>();
		soul.loop = New<AudioSource>("Loop");
		soul.free = New<AudioSource>("Free");
		soul.guy = New<MeshRenderer>("Guy");
		soul.steamStreams = new[] { New<ParticleEmitter>("Steam") };
		bolt = New<LightningBolt>("Lightning");
		bolt.gameObject.AddComponent<ParticleEmitter>();
		bolt.gameObject.AddComponent<ParticleRenderer>().sharedMaterials[0].SetColor("_TintColor", Color.white);
		bolt.janniksLyn = true;
		bolt.zigs = 10;
		bolt.end = new Vector3(0, 10, 0);
		bolt.transform.parent = soul.transform;
		return soul;
	}

	[Fact]
	public void TheSoulFlickersCallsForHelpAndOnActivateSteamsEscapesAndFades()
	{
		var player = Player(new Vector3(0, 0, 2));
		LightningBolt bolt;
		var soul = Soul(out bolt);
		var weave = Camera.main.GetComponent<PlaneWeave>();
		Host.Run(0.2f);
		// The guy's alpha tracks three times the weave, clamped to 1.
		Assert.Equal(Mathf.Clamp01(weave.WeaveFactor * 3), soul.guy.material.color.a, 4);
		Assert.True(soul.animation.IsPlaying("HelpMe"));
		Assert.True(soul.loop.isPlaying);
		soul.Activate();
		Assert.True(soul.steamStreams[0].emit);
		// Steam stops within 1.1 s of activation; by 3.1 s the free sound and animation play, and
		// by 7.6 s the guy and the bolt have faded and the loop is silent.
		Host.Run(1.1f);
		Assert.False(soul.steamStreams[0].emit);
		Host.Run(2);
		Assert.True(soul.free.isPlaying);
		Assert.True(soul.animation.IsPlaying("Free"));
		Host.Run(4.5f);
		Assert.InRange(soul.guy.material.color.a, 0, 0.02f);
		Assert.InRange(bolt.renderer.material.GetColor("_TintColor").a, 0, 0.02f);
		Assert.False(soul.loop.isPlaying);
	}

	[Fact]
	public void LightningZigzagsBetweenItsEnds()
	{
		var bolt = New<LightningBolt>("Lightning");
		bolt.gameObject.AddComponent<ParticleEmitter>();
		bolt.gameObject.AddComponent<ParticleRenderer>();
		bolt.janniksLyn = true;
		bolt.zigs = 20;
		bolt.scale = 0.5f;
		bolt.endTransform = New<Transform>("End", new Vector3(0, 10, 0));
		Host.Run(0.5f);
		// One particle per zig is expected, with point i's y within 1 of i × 0.5, its sideways
		// offset under 1.5, and not every offset zero.
		var points = bolt.particleEmitter.particles.Select(p => p.position).ToArray();
		Assert.Equal(20, points.Length);
		for (int i = 0; i < points.Length; i++) {
			Assert.InRange(points[i].y, i * 0.5f - 1, i * 0.5f + 1);
			Assert.True(new Vector3(points[i].x, 0, points[i].z).magnitude < 1.5f);
		}
		Assert.Contains(points, p => new Vector3(p.x, 0, p.z).magnitude > 0.05f);
		Assert.Equal(points[19], bolt.endPosition);
	}

	[Fact]
	public void TheBossSequenceFadesSoundWalksTheGirlMovesTheCameraRoarsAndRollsTheCredits()
	{
		var player = Player();
		var morph = player.GetComponent<PlayerMorph>();
		var boss = New<BossActivator>("BossTrigger");
		boss.gameObject.AddComponent<AudioSource>();
		boss.silkePos = New<Transform>("SilkePos", new Vector3(0, 0, 8));
		boss.cameraTargetTransform = New<Transform>("CameraTarget", new Vector3(6, 3, 8));
		boss.boss = New<Animation>("Silke");
		boss.silkeHand = new GameObject("Hand");
		var hand = New<ParticleEmitter>("HandGlow");
		hand.emit = false;
		hand.transform.parent = boss.silkeHand.transform;
		var credits = Levels.Art(New<FinalCreditsScreen>("Credits"));
		credits.gameObject.AddComponent<AudioSource>().clip = new AudioClip("credits", 60);
		credits.menu = New<GameMenu>("GameMenu");
		boss.credits = credits;
		var ambient = New<AudioSource>("Ambient");
		MorphToDemon();
		boss.Activate();
		// Timeline checked below: ambient sound out by 1.1 s, the girl back and near the target by
		// 4.1 s, camera and roar by 6.1 s, hand glow by 13.1 s, and the credits' menu dropped by
		// 18.1 s.
		Host.Run(1.1f);
		Assert.Equal(0, ambient.volume);
		Host.Run(3);
		Assert.True(morph.IsGirl);
		// Within reach of silkePos, where she turns to face -x and glides to a stop.
		Assert.True(Vector3.Distance(player.transform.position, boss.silkePos.position) < 2.5f);
		Assert.True(Vector3.Dot(player.transform.forward, -Vector3.right) > 0.99f);
		Host.Run(2);
		Assert.Equal(boss.cameraTargetTransform.position, Camera.main.transform.position);
		Assert.Equal(42.5f, Camera.main.fieldOfView, 3);
		Assert.True(boss.boss.IsPlaying("Roar"));
		Assert.True(boss.audio.isPlaying);
		Assert.True(player.GetComponent<AnimationGirl>().girlContainer.animation.IsPlaying("Boss"));
		Host.Run(7);
		Assert.True(hand.emit);
		Assert.True(credits.menu != null);
		Host.Run(5);
		Assert.True(credits.menu == null);
	}

	[Fact]
	public void AFootstepEventPlaysTheObjectsSound()
	{
		var girl = New<AnimationEventTest>("Girl");
		girl.gameObject.AddComponent<AudioSource>();
		// The event is delivered by message name, as an animation event would be, and it should
		// start the object's AudioSource.
		girl.SendMessage("footstep", new AnimationEvent { functionName = "footstep" });
		Assert.True(girl.audio.isPlaying);
	}
}

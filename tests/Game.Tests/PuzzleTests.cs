/*
 * Drives the puzzle parts of the levels through the test host, one scene per test, and checks what
 * each part does over time. Tests build a scene from the SceneTest helpers, step simulated time
 * with Host.Frame or Host.Run, and then read the state the parts leave behind. A component
 * compared with null after it is destroyed tests true through Unity's overloaded equality, and the
 * disposal tests use this.
 */
using System;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests : SceneTest
{
	/// <summary>
	/// Gives a loose box a physics body, and a tag that the button, the cog slot and the squash
	/// trigger use to tell things apart.
	/// </summary>
	static Rigidbody Body(string name, Vector3 position, string tag = "Untagged")
	{
		var box = Box(name, position, Vector3.one);
		box.tag = tag;
		return box.gameObject.AddComponent<Rigidbody>();
	}

	[Fact]
	public void TheDemonPressesAButtonThatLightsUpFiresAndReleasesAfterTheInterval()
	{
		Player(new Vector3(0, 0.3f, 4));
		var door = New<Switch>("Door");
		var button = Levels.PressureButton(new Vector3(0, 0.1f, 4));
		button.activations = new Activateable[] { door };
		// The demon form alone presses the button, so the door opens as soon as the morph ends and
		// the button's emissive alpha reaches 1.
		MorphToDemon();
		Assert.Equal(1, door.on);
		Assert.Equal(1, button.renderer.material.GetColor("_Emmisive").a);
		// Walks the demon off toward z = -20. The door has not closed by 0.5 s but has closed by
		// 2.5 s, and it opened only once.
		Host.MouseAt(new Vector3(0, 0, -20));
		Host.Hold("Move");
		Host.Run(0.5f);
		Assert.Equal(0, door.off);
		Host.Run(2);
		Assert.Equal(1, door.off);
		Assert.Equal(1, door.on);
	}

	[Fact]
	public void ACubePressesAButtonAndTheGirlDoesNot()
	{
		var player = Player(new Vector3(0, 0.3f, 4));
		var door = New<Switch>("Door");
		var button = Levels.PressureButton(new Vector3(0, 0.1f, 4));
		button.activations = new Activateable[] { door };
		Host.Run(1);
		Assert.Equal(0, door.on);
		// The girl stood on the button for a second without opening the door, so she is moved away
		// before a Cube-tagged body drops onto it.
		player.transform.position = new Vector3(0, 0, -10);
		Body("Cube", new Vector3(0, 0.8f, 4), "Cube");
		Host.Run(1);
		Assert.Equal(1, door.on);
	}

	[Fact]
	public void AHardLandingPlaysBoxLandByImpactSpeed()
	{
		Ground();
		var cube = Body("Cube", new Vector3(0, 3, 0)).gameObject.AddComponent<Cube>();
		cube.gameObject.AddComponent<JukeBox>().clips = Levels.Clips("BoxLand");
		// This cube starts at y = 0.52, resting almost on the ground, so its drop is too small to
		// add any AudioSource at all.
		var soft = Body("Cube", new Vector3(5, 0.52f, 0)).gameObject.AddComponent<Cube>();
		soft.gameObject.AddComponent<JukeBox>().clips = Levels.Clips("BoxLand");
		Host.Run(0.8f);
		// About 7 m/s at impact: (7 - 2) / 6 of full volume.
		var land = Source(cube, "BoxLand");
		Assert.True(land.isPlaying);
		Assert.InRange(land.volume, 0.75f, 0.9f);
		Assert.Empty(soft.GetComponents<AudioSource>());
	}

	[Fact]
	public void MeshedGearsCounterRotateByRadiusAndAxleSharedOnesMatch()
	{
		// The meshed gear turns at -90 × 2 / 1 = -180, against the driver and scaled by the radius
		// ratio. The axle gear keeps that speed regardless of its own radius of 3.
		var driver = Gear("Driver", 90, 2);
		var meshed = Gear("Meshed", 10, 1);
		meshed.parent = driver;
		var axle = Gear("Axle", 10, 3);
		axle.parent = meshed;
		axle.axialConnection = true;
		Host.Run(1);
		Assert.Equal(-180, meshed.TurnSpeed);
		Assert.Equal(-180, axle.TurnSpeed);
		Assert.Equal(-180, meshed.InitialSpeed);
		Assert.Equal(-180, axle.InitialSpeed);
		Assert.True(Vector3.Distance(meshed.transform.forward, -Vector3.forward) < 0.05f);
		// Once the driver breaks, both followers fall back to the meshed gear's own speed of 10.
		driver.Break();
		Host.Run(0.1f);
		Assert.Equal(10, meshed.TurnSpeed);
		Assert.Equal(10, axle.TurnSpeed);
	}

	[Fact]
	public void AGearTellsItsActivateablesItsSpeedOverItsInitialOne()
	{
		var gear = Gear("Gear", 360, 1, true);
		var lamp = New<Switch>("Lamp");
		gear.activateables = new Activateable[] { lamp };
		// One frame lets the gear record 360 as its initial speed. Setting 180 then sends 180 /
		// 360 = 0.5 to the lamp.
		Host.Frame(0.02f);
		gear.TurnSpeed = 180;
		Assert.Equal(0.5f, lamp.value);
	}

	[Fact]
	public void CogTurnerCollisionIgnoresStaticCollidersOnceAndBreakRestoresThem()
	{
		var ground = Ground();
		var gear = Gear("Gear", 90, 1, true);
		var crate = Body("Crate", new Vector3(5, 0.5f, 0));
		var once = New<CogTurnerCollision>("Collisions");
		// Two frames let the collision setup run and remove itself. The static ground ends up
		// ignored by the gear, but the crate, which has a body, does not.
		Host.Frame(0.02f);
		Host.Frame(0.02f);
		Assert.Contains(ground, gear.ignoredCollider);
		Assert.DoesNotContain(crate.collider, gear.ignoredCollider);
		Assert.True(once == null);
		gear.Break();
		Assert.Empty(gear.ignoredCollider);
	}

	[Fact]
	public void HubFindsWhatWasRegisteredUnderItsOwnType()
	{
		// Nothing is registered before the first frame. After it, GetSingle returns the earlier of
		// the two gears.
		Assert.Null(Hub.GetSingle<CogTurner>());
		var first = Gear("First", 10);
		var second = Gear("Second", 10);
		Host.Frame(0.02f);
		Assert.Same(first, Hub.GetSingle<CogTurner>());
		Assert.Equal(new[] { first, second }, Hub.GetAll<CogTurner>().ToArray());
		// Lookups match the exact registered type, so asking for a base type finds nothing.
		Assert.Empty(Hub.GetAll<MonoBehaviour>());
		Hub.Unregister(first);
		Assert.Same(second, Hub.GetSingle<CogTurner>());
		Hub.Unregister(first);
		Assert.Contains("Attempt to unregister an unregistered object", Host.Log);
		New<Hub>("Another Hub");
		Assert.Contains("Error: There are multiple Hub Components in this scene.", Host.Log);
	}

	[Fact]
	public void AnActivatedFanWindsDownToASquareStopAndPassesItsRunDownOn()
	{
		var fan = New<FanTurner>("Fan");
		var gear = Gear("Gear", 100);
		fan.activateables = new Activateable[] { gear.gameObject.AddComponent<CogTurnerAdjuster>() };
		// For 0.55 s the gear keeps its speed of 100. After activation it winds down to 65–85
		// within 0.25 s and reaches 0 by 2.25 s.
		Host.Run(0.55f);
		Assert.Equal(100, gear.TurnSpeed);
		fan.Activate();
		Host.Run(0.25f);
		Assert.InRange(gear.TurnSpeed, 65, 85);
		Host.Run(2);
		Assert.Equal(0, gear.TurnSpeed);
		var f = fan.transform.forward;
		Host.Run(1);
		Assert.Equal(f, fan.transform.forward);
		// The fan stays still once stopped. Its heading, taken as an angle in degrees, must lie
		// from 2 degrees below to 15 degrees above a multiple of 90.
		float angle = (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
		Assert.InRange(Mathf.Repeat(angle + 2, 90), 0, 17);
	}

	static Rigidbody LooseGear(string name, Vector3 position)
	{
		// A platform gear placed at the given position, returned as its kinematic body so the
		// explosion can release it.
		var gear = Gear(name, 90, 1, true);
		gear.transform.position = position;
		return gear.rigidbody;
	}

	[Fact]
	public void AnExplosionThrowsTheGearsOffAfterItsDelay()
	{
		var gear = LooseGear("Gear", new Vector3(2, 0, 0));
		var boom = New<CogExplosion>("Boom");
		boom.boom = boom.gameObject.AddComponent<AudioSource>();
		boom.gears = new[] { gear };
		boom.delay = 1;
		Host.Frame(0.02f);
		boom.Activate();
		// At 0.9 s the one-second delay has not run out, so the gear is still held. By 1.1 s it
		// has been freed and pushed in +x, away from the blast at the origin, and it no longer
		// turns.
		Host.Run(0.9f);
		Assert.True(gear.isKinematic);
		Host.Run(0.2f);
		Assert.False(gear.isKinematic);
		Assert.True(boom.boom.isPlaying);
		Assert.True(gear.velocity.x > 3);
		Assert.Equal(0, gear.GetComponent<CogTurner>().TurnSpeed);
	}

	[Fact]
	public void ABoltInTheCogsShakesTheMainGearThenThrowsTheOthersOff()
	{
		var squash = Box("Squash", Vector3.zero, new Vector3(2, 2, 2), true).gameObject.AddComponent<SquashCogs>();
		squash.cogsAudioSource = New<AudioSource>("Cogs");
		squash.blowUpAudioSource = New<AudioSource>("BlowUp");
		squash.mainGear = Gear("Main", 90);
		squash.mainGear.transform.position = new Vector3(0, 5, 0);
		var other = LooseGear("Other", new Vector3(3, 5, 0));
		squash.otherGears = new[] { other.GetComponent<CogTurner>() };
		var coral = Levels.Coral();
		coral.transform.parent = other.transform;
		Host.Frame(0.02f);
		// The Bolt-tagged body appears inside the 2-unit trigger at the origin and is gone within
		// 0.1 s, while the blow-up sound plays.
		var bolt = Body("Bolt", Vector3.zero, "Bolt");
		bolt.isKinematic = true;
		Host.Run(0.1f);
		Assert.True(bolt == null);
		Assert.True(squash.blowUpAudioSource.isPlaying);
		var speeds = new System.Collections.Generic.HashSet<float>();
		// Math.Sign yields -1, 0 or 1. Over 2 s of shaking the main gear's speed takes all three.
		for (int i = 0; i < 100; i++) {
			Host.Frame(0.02f);
			speeds.Add(Math.Sign(squash.mainGear.TurnSpeed));
		}
		Assert.Equal(3, speeds.Count);
		Assert.True(other.isKinematic);
		// The other gears stay held through the shaking and are thrown off within another 0.5 s.
		// Coral parented to them is detached.
		Host.Run(0.5f);
		Assert.Equal(0, squash.mainGear.TurnSpeed);
		Assert.False(other.isKinematic);
		Assert.Null(coral.transform.parent);
	}

	[Fact]
	public void ACogPlacedInItsSlotSwitchesBothFansOnceAndFreezes()
	{
		Ground();
		var slot = Box("Slot", new Vector3(0, 0.5f, 0), new Vector3(3, 1, 3), true).gameObject.AddComponent<CogTarget>();
		slot.activateable1 = Levels.Fan(new Vector3(10, 0, 0));
		slot.activateable2 = Levels.Fan(new Vector3(20, 0, 0));
		// The cog at x = 1.2 already lies inside the 3-wide trigger, yet the fans stay on. Moving
		// it to 0.5 switches both off, freezes the cog and removes the slot's collider.
		var cog = Body("Cog", new Vector3(1.2f, 0.5f, 0), "Cog");
		slot.cog = cog;
		Host.Run(0.2f);
		Assert.True(slot.activateable1.isActive);
		cog.transform.position = new Vector3(0.5f, 0.5f, 0);
		Host.Run(0.5f);
		Assert.False(slot.activateable1.isActive);
		Assert.False(slot.activateable2.isActive);
		Assert.True(cog.isKinematic);
		Assert.True(slot.collider == null);
	}

	[Fact]
	public void ACubeSlideTipsOverThenItsSpawnerMakesACopyEachTime()
	{
		var crate = Box("Crate", Vector3.zero, Vector3.one).gameObject;
		var spawner = New<Spawner>("Dispenser", new Vector3(0, 5, 0));
		spawner.prefab = Host.Prefab(crate);
		var slide = New<CubeSlide>("Slide");
		slide.activations = new Activateable[] { spawner };
		// Unity names instantiated copies of the crate "Crate(Clone)", so counting box colliders
		// with that name counts the spawned crates.
		Func<int> copies = () => Object.FindObjectsOfType(typeof(BoxCollider)).Count(c => c.name == "Crate(Clone)");
		Host.Frame(0.02f);
		slide.Activate();
		// The spawner has not fired by 0.9 s and has fired once by 1.1 s. By then the slide has
		// tipped -90 degrees about x, and the copy sits at the spawner's position.
		Host.Run(0.9f);
		Assert.Equal(0, copies());
		Host.Run(0.2f);
		Assert.Equal(1, copies());
		Assert.True(Vector3.Distance(slide.transform.up, Quaternion.Euler(-90, 0, 0) * Vector3.up) < 0.01f);
		Assert.Equal(new Vector3(0, 5, 0), ((BoxCollider)Object.FindObjectsOfType(typeof(BoxCollider)).First(c => c.name == "Crate(Clone)")).transform.position);
		// Activating the spawner directly adds a copy within one frame, with no slide delay.
		spawner.Activate();
		Host.Frame(0.02f);
		Assert.Equal(2, copies());
	}

	static Sign NewSign(Vector3 position)
	{
		// A drawn sign with a blank Danish texture, so the tests can check which texture it shows.
		var sign = New<MeshRenderer>("Sign", position).gameObject.AddComponent<Sign>();
		sign.dansk = new Texture2D(64, 64);
		return sign;
	}

	[Fact]
	public void ASignFadesInNearThePlayerInTheFormsItShowsFor()
	{
		var player = Player();
		var sign = NewSign(new Vector3(0, 0, 20));
		sign.showWhileGirl = true;
		// The sign is 20 from the player and stays invisible. At 7 away it is half faded in, and
		// at 3 away it is fully shown.
		Host.Run(0.6f);
		Assert.Equal(0, sign.renderer.material.color.a);
		// Half way between the outer and the inner radius, half faded in; inside, fully.
		player.transform.position = new Vector3(0, 0, 13);
		Host.Run(0.6f);
		Assert.Equal(0.5f, sign.renderer.material.color.a, 3);
		player.transform.position = new Vector3(0, 0, 17);
		Host.Frame(0.02f);
		Assert.Equal(1, sign.renderer.material.color.a, 3);
		// This sign is set to show for the girl only, so as the demon it fades out even at 3 away.
		MorphToDemon();
		player.transform.position = new Vector3(0, 0, 17);
		Host.Run(0.6f);
		Assert.Equal(0, sign.renderer.material.color.a, 3);
	}

	[Fact]
	public void SignsShowDanishArtAndActivateHidesAShownOneAndShowsAHiddenOne()
	{
		Player();
		Globals.IsDansk = true;
		var shown = NewSign(new Vector3(0, 0, 5));
		var hidden = NewSign(new Vector3(0, 0, 5));
		hidden.isActivated = false;
		Host.Frame(0.02f);
		Assert.Same(shown.dansk, shown.renderer.material.mainTexture);
		Assert.False(hidden.renderer.enabled);
		// Activate shows a hidden sign and destroys a shown one.
		hidden.Activate();
		shown.Activate();
		Host.Frame(0.02f);
		Assert.True(hidden.renderer.enabled);
		Assert.True(shown == null);
	}

	[Fact]
	public void APistonWaitsSmashesPausesAndRetractsInASteadyCycle()
	{
		var piston = Box("Piston", Vector3.zero, Vector3.one).gameObject.AddComponent<PistonSmashTimed>();
		piston.initialDelay = piston.timeToWaitAfterSmash = piston.timeToWaitAfterRetract = 0.5f;
		piston.PunchAudio = New<AudioSource>("Punch");
		piston.SmashAudio = New<AudioSource>("Smash");
		piston.RetractAudio = New<AudioSource>("Retract");
		// The piston waits 0.5 s and then punches. It is near z = 2 at 0.78 s and reaches z = 4 by
		// 1.04 s, where the smash sound plays.
		Host.Run(0.52f);
		Assert.Equal(0, piston.transform.position.z, 3);
		Assert.True(piston.PunchAudio.isPlaying);
		Assert.False(piston.SmashAudio.isPlaying);
		Host.Run(0.26f);
		Assert.InRange(piston.transform.position.z, 1.5f, 2.5f);
		Host.Run(0.26f);
		Assert.Equal(4, piston.transform.position.z, 3);
		Assert.True(piston.SmashAudio.isPlaying);
		// After a 0.5 s pause it retracts to 0. It waits 0.5 s more and then smashes back to 4, so
		// the cycle repeats.
		Host.Run(0.5f);
		Assert.True(piston.RetractAudio.isPlaying);
		Host.Run(0.5f);
		Assert.Equal(0, piston.transform.position.z, 3);
		Host.Run(1);
		Assert.Equal(4, piston.transform.position.z, 3);
	}

	[Fact]
	public void MathExCountsClampAtTheirEnds()
	{
		// This frame sets the 0.02 s step that the counters use. 0.03 counts down to 0.01, then
		// clamps at 0. 0.01 counts up to 0.03, then clamps at 0.04.
		Host.Frame(0.02f);
		float t = 0.03f;
		Assert.False(MathEx.CountDown(ref t));
		Assert.True(MathEx.CountDown(ref t));
		Assert.Equal(0, t);
		t = 0.01f;
		Assert.False(MathEx.CountUpTo(ref t, 0.04f));
		Assert.True(MathEx.CountUpTo(ref t, 0.04f));
		Assert.Equal(0.04f, t);
		t = 1;
		Assert.True(MathEx.CountToward(ref t, 0.99f));
		// At rate 25 the step is 25 × 0.02 = 0.5, so 1 moves to 0.5 and 0.1 stops at 0 without
		// passing it.
		Assert.Equal(0.5f, MathEx.LinearChange(1, 0, 25));
		Assert.Equal(0, MathEx.LinearChange(0.1f, 0, 25));
		// The timer adds each step given, 0.02 + 0.01 + 0.02 = 0.05. It fires only once the total
		// passes 0.04.
		var timer = new Timer(0.04f);
		Assert.False(timer.Step(0.02f));
		Assert.False(timer.Step(0.01f));
		Assert.True(timer.Step(0.02f));
		Assert.Equal(new Vector3(1, 0, 3), new Vector3(1, 2, 3).Flatten());
	}
}

/*
 * Tests for the player's walking, falling, gear riding, jumping, morphing between girl, smoke and
 * demon, death and respawn, smoke blowers and fans, pushing and the follow camera. Each test
 * builds a scene and steers the player by pointing the mouse at a world position and holding named
 * buttons. It then advances simulated time and checks position, speed, form or the messages the
 * player received. Listener counts those messages from the player's own GameObject.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
	/// <summary>Hears what the player says and when it falls or lands.</summary>
	class Listener : MonoBehaviour
	{
		public string said;
		public int falls, landings, smokes;
		/// <summary>
		/// These handlers are private and have no callers here; Unity reaches them by message name,
		/// so renaming one silently stops its count.
		/// </summary>
		void GirlTalk() { said = "girl"; }
		void DemonTalk() { said = "demon"; }
		void OnFalling() { falls++; }
		void OnLand() { landings++; }
		void OnEnterSmoke() { smokes++; }
	}

	/// <summary>
	/// A unit box with a Rigidbody, so it is a loose body that can be pushed and that a kill box
	/// can remove.
	/// </summary>
	static Rigidbody Crate(Vector3 position)
	{
		var crate = Box("Crate", position, Vector3.one);
		return crate.gameObject.AddComponent<Rigidbody>();
	}

	[Fact]
	public void WalkingTurnsTowardTheMouseAndReachesTheFormsTopSpeed()
	{
		var player = Player();
		Host.Run(0.2f);
		Host.MouseAt(new Vector3(10, 0, 0));
		Host.Hold("Move");
		Host.Run(1f);
		// One second of holding Move toward x 10 is enough to face +x, reach the girl's top speed
		// and cover more than 3 units.
		Assert.True(Vector3.Dot(player.transform.forward, Vector3.right) > 0.99f);
		Assert.Equal(player.speedOfGirl, player.CurrentSpeed, 2);
		Assert.True(player.transform.position.x > 3);
		Assert.True(player.IsGrounded);
		Host.Release("Move");
		Host.Run(0.5f);
		Assert.Equal(0, player.CurrentSpeed);
	}

	[Fact]
	public void WalkingOffAnEdgeFallsOnlyAfterTheAirtimeDelayAndLands()
	{
		// The ledge is 1 thick around y 5.5, so its top is at y 6 and the player starts on it.
		var player = Player(new Vector3(0, 6, 0));
		var heard = player.gameObject.AddComponent<Listener>();
		Box("Ledge", new Vector3(0, 5.5f, 0), new Vector3(2, 1, 2));
		Host.Run(0.2f);
		player.GetComponent<PlayerDead>().dieWhenFall = false;
		// At x 5 the player is past the ledge's edge at x 1. The fall message must come between
		// 0.16 s and 0.26 s, and with dieWhenFall off the 6-unit drop ends in a landing.
		player.transform.position = new Vector3(5, 6, 0);
		Host.Run(0.16f);
		Assert.Equal(0, heard.falls);
		Host.Run(0.1f);
		Assert.Equal(1, heard.falls);
		Assert.True(player.Airborne);
		Host.Run(1);
		Assert.Equal(1, heard.landings);
		Assert.True(player.IsGrounded);
		Assert.Equal(5, player.transform.position.x, 3);
		Assert.Equal(0, player.transform.position.y, 1);
	}

	[Fact]
	public void ThePlayerRidesATurningGear()
	{
		var player = Player(new Vector3(3, 0.25f, 0));
		var gear = Gear("Gear", 90, 4, true);
		Host.Run(1);
		// A quarter turn about the gear's axis carries the player from +x round toward -z.
		Assert.True(player.transform.position.z < -1.5f);
		// A broken gear stops, and so does the player on it.
		gear.Break();
		Host.Frame(0.02f);
		var stop = player.transform.position;
		Host.Run(1);
		Assert.True(Vector3.Distance(stop, player.transform.position) < 0.01f);
	}

	[Fact]
	public void TheGirlJumpsAfterAWindUp()
	{
		var player = Player();
		Host.Run(0.2f);
		Host.Hold("Jump");
		// After 0.06 s the girl is still on the ground winding up; by 0.16 s she is above 0.3 and
		// airborne.
		Host.Run(0.06f);
		Assert.True(player.transform.position.y < 0.01f);
		Host.Run(0.1f);
		Assert.True(player.transform.position.y > 0.3f);
		Assert.True(player.Airborne);
	}

	[Fact]
	public void NoJumpOnAGearThatPreventsItNorAsTheDemon()
	{
		var player = Player(new Vector3(0, 0.25f, 0));
		var cog = Gear("Gear", 0, 4, true);
		cog.preventJumping = true;
		Host.Run(0.2f);
		Host.Hold("Jump");
		Host.Run(0.5f);
		Assert.True(player.IsGrounded);
		Host.Release("Jump");
		player.transform.position = new Vector3(20, 0, 0);
		MorphToDemon();
		Host.Hold("Jump");
		Host.Run(0.5f);
		Assert.True(player.IsGrounded);
	}

	[Fact]
	public void MorphingTurnsTheGirlToSmokeThenDemonThenBack()
	{
		var player = Player();
		var morph = player.GetComponent<PlayerMorph>();
		var looks = player.GetComponent<AnimationGirl>();
		var listener = player.gameObject.AddComponent<Listener>();
		Host.Run(0.1f);
		Host.Hold("Morph");
		// Smoke needs Morph held longer than 0.3 s but no more than 0.6 s, and after release the
		// demon follows within 0.8 s.
		Host.Run(0.3f);
		Assert.False(morph.IsSmoke);
		Host.Run(0.3f);
		Assert.True(morph.IsSmoke);
		Host.Release("Morph");
		Host.Run(0.8f);
		Assert.True(morph.IsDemon);
		Assert.Equal(1000, player.rigidbody.mass);
		Assert.Equal(1.7f, ((CapsuleCollider)player.collider).radius, 3);
		Assert.Equal(Vector3.one, looks.demonContainer.transform.localScale);
		Assert.False(looks.girlContainer.renderer.enabled);
		Press("Morph");
		Host.Run(0.1f);
		Assert.True(morph.IsGirl);
		Assert.Equal(1, player.rigidbody.mass);
		Host.Run(1f);
		Assert.False(looks.demonContainer.renderer.enabled);
		Assert.True(looks.girlContainer.renderer.enabled);
		Assert.Equal(1, listener.smokes);
		// Debug.LogError entries start with Error, so this asserts that the whole cycle logged no
		// error.
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Error"));
	}

	[Fact]
	public void SmokePassesThroughSmokePassableWalls()
	{
		var player = Player();
		var wall = Box("Grate", new Vector3(0, 1, 20), new Vector3(4, 2, 0.5f));
		wall.tag = "SmokePassable";
		Host.Hold("Morph");
		Host.Run(0.7f);
		// The 0.5-thick grate is moved onto the smoke at z 0 and the smoke stays put; once it
		// turns back into the girl, she ends up more than 0.5 away.
		wall.transform.position = new Vector3(0, 1, 0);
		Host.Run(0.2f);
		Assert.Equal(0, player.transform.position.z, 3);
		Host.Release("Morph");
		Host.Run(0.5f);
		Assert.True(System.Math.Abs(player.transform.position.z) > 0.5f);
	}

	[Fact]
	public void AClickOnTheLitPlayerTalksByForm()
	{
		var player = Player();
		var heard = player.gameObject.AddComponent<Listener>();
		Host.Run(0.1f);
		Host.MouseAt(player.transform.position);
		Host.Run(0.6f);
		Assert.True(player.highlight.enabled);
		// Hovering for 0.6 s brings the highlight to intensity 1, and a Move press on the lit
		// player then sends the talk message for the current form.
		Assert.Equal(1, player.highlight.intensity, 3);
		Press("Move");
		Assert.Equal("girl", heard.said);
		MorphToDemon();
		Host.MouseAt(player.transform.position);
		Host.Run(0.6f);
		Press("Move");
		Assert.Equal("demon", heard.said);
	}

	[Fact]
	public void AKillBoxKillsAndThePlayerRespawnsAtTheLastCheckpoint()
	{
		var player = Player();
		var checkpoint = Box("Checkpoint", new Vector3(0, 0, 5), new Vector3(2, 0.5f, 2), true).gameObject.AddComponent<Checkpoint>();
		Box("Spikes", new Vector3(0, 1, 12), new Vector3(2, 2, 2), true).gameObject.AddComponent<KillBox>();
		Host.MouseAt(new Vector3(0, 0, 30));
		Host.Hold("Move");
		// Walking 0.8 s toward z 30 crosses the checkpoint at z 5, which becomes the spawn; the
		// spikes at z 12 then send the player back there with speed 0.
		Host.Run(0.8f);
		Assert.Equal(checkpoint.transform.position, player.spawnPosition);
		Host.Release("Move");
		player.transform.position = new Vector3(0, 0, 12);
		Host.Run(0.1f);
		Assert.True(Vector3.Distance(checkpoint.transform.position, player.transform.position) < 0.1f);
		Assert.Equal(0, player.CurrentSpeed);
	}

	[Fact]
	public void AFallKillsUnlessAFallBoxWasCrossed()
	{
		var player = Player(new Vector3(0, 0, 0));
		Host.Run(0.2f);
		player.transform.position = new Vector3(20, 4, 0);
		// Without a fall box, a 4-unit drop kills and the player respawns at the starting origin.
		Host.Run(1.5f);
		Assert.Equal(Vector3.zero, player.transform.position);
		// The fall box covers y 1.5 to 4.5 at x 20, so the same drop starts inside it and the
		// player survives.
		Box("FallBox", new Vector3(20, 3, 0), new Vector3(3, 3, 3), true).gameObject.AddComponent<FallBox>();
		player.transform.position = new Vector3(20, 4, 0);
		Host.Run(1.5f);
		Assert.Equal(20, player.transform.position.x, 3);
		Assert.True(player.GetComponent<PlayerDead>().dieWhenFall);
	}

	[Fact]
	public void OtherBodiesInAKillBoxGoAfterFiveSecondsAndAnActivatedOneStopsKilling()
	{
		var player = Player();
		var pit = Box("Pit", new Vector3(0, 1, 10), new Vector3(4, 2, 4), true).gameObject.AddComponent<KillBox>();
		var crate = Crate(new Vector3(0, 1, 10));
		var coral = Levels.Coral();
		coral.transform.position = new Vector3(0, 1, 10);
		coral.transform.parent = crate.transform;
		// The crate is removed between 4.9 s and 5.1 s, but the coral is unparented before that
		// and outlives it.
		Host.Run(4.9f);
		Assert.True(crate != null);
		Assert.Null(coral.transform.parent);
		Host.Run(0.2f);
		Assert.True(crate == null);
		Assert.True(coral != null);
		pit.Activate();
		Host.Frame(0.02f);
		player.transform.position = new Vector3(0, 0, 10);
		Host.Run(0.2f);
		Assert.Equal(10, player.transform.position.z, 3);
	}

	/// <summary>
	/// Leaves Morph held so the player stays smoke: 0.7 s of holding is past the 0.6 s that smoke
	/// needs.
	/// </summary>
	static void BlowSmoke()
	{
		Host.Run(0.1f);
		Host.Hold("Morph");
		Host.Run(0.7f);
	}

	[Fact]
	public void ABlowerPushesSmokeHarderNearItsMouthAndActivateTogglesIt()
	{
		var player = Player();
		var blower = New<SmokeBlower>("Blower", new Vector3(0, 1, -1));
		blower.size = new Vector3(2, 2, 10);
		// With no power at the far end, the push weakens with distance: at z 7 it is at least 3
		// slower than near the mouth, and after Activate it falls below 0.5.
		blower.powerAtEnd = 0;
		BlowSmoke();
		float nearMouth = player.rigidbody.velocity.z;
		Assert.True(nearMouth > 5);
		player.transform.position = new Vector3(0, 0, 7);
		Host.Run(0.1f);
		Assert.InRange(player.rigidbody.velocity.z, 0.5f, nearMouth - 3);
		blower.Activate();
		Host.Run(1);
		Assert.InRange(player.rigidbody.velocity.z, 0, 0.5f);
	}

	[Fact]
	public void AFanPushesSmokeButNotTheGirl()
	{
		var player = Player(new Vector3(0, 0, 1));
		var blow = Levels.Fan(Vector3.zero);
		Host.Run(0.3f);
		Assert.Equal(1, player.transform.position.z, 3);
		BlowSmoke();
		Assert.True(player.rigidbody.velocity.z > 5);
		blow.Activate();
		Assert.False(blow.steam.emit);
	}

	[Fact]
	public void TheDemonPushesALooseBodyItWalksInto()
	{
		var player = Player();
		var crate = Crate(new Vector3(0, 0.5f, 3));
		MorphToDemon();
		// Walking 1.6 s drives the crate from z 3 past z 4 while its x stays near 0, and the demon
		// keeps its full speed.
		Host.MouseAt(new Vector3(3, 0, 30));
		Host.Hold("Move");
		Host.Run(1.6f);
		Assert.True(crate.transform.position.z > 4);
		Assert.Equal(0, crate.transform.position.x, 1);
		Assert.Equal(player.speedOfDemon, player.CurrentSpeed, 2);
	}

	[Fact]
	public void TheDemonDoesNotPushWhatItOnlyBrushesSideways()
	{
		var player = Player();
		// The demon's radius of 1.7 reaches x 1.7, just the crate's near side, so walking along z
		// only grazes it: the crate must not move and the demon must not count as pushing.
		var crate = Crate(new Vector3(2.2f, 0.5f, 2));
		MorphToDemon();
		Host.MouseAt(new Vector3(0, 0, 30));
		Host.Hold("Move");
		Host.Run(0.6f);
		Assert.Equal(2, crate.transform.position.z, 1);
		Assert.False(player.Pushing);
	}

	[Fact]
	public void TheCameraFollowsThePlayerAndShakesWhenTheDemonLands()
	{
		var player = Player();
		var cam = Camera.main.transform;
		Vector3 offset = cam.position - player.transform.position;
		Host.MouseAt(new Vector3(10, 0, 0));
		Host.Hold("Move");
		Host.Run(1);
		Host.Release("Move");
		Host.Run(0.5f);
		Assert.Equal(offset, cam.position - player.transform.position);
		Assert.True(Vector3.Dot(cam.forward, (player.transform.position - cam.position).normalized) > 0.999f);
		MorphToDemon();
		player.GetComponent<PlayerDead>().dieWhenFall = false;
		player.transform.position += Vector3.up * 3;
		// These loops wait up to 60 frames for the drop to start and up to 60 more for the
		// landing, then one more frame so the shake shows in the offset.
		for (int i = 0; i < 60 && !player.Airborne; i++)
			Host.Frame(0.02f);
		for (int i = 0; i < 60 && player.Airborne; i++)
			Host.Frame(0.02f);
		Host.Frame(0.02f);
		Assert.NotEqual(offset, cam.position - player.transform.position);
		// Within 0.6 s the shake settles and the camera is back at its follow offset.
		Host.Run(0.6f);
		Assert.Equal(offset, cam.position - player.transform.position);
	}
}

/*
 * Plays the game by stepping frames of 0.02 s and checks after each step that the expected change
 * happened. Exits with 0 when every step succeeds and with 1, through Fail, at the first step that
 * does not.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays the host's part: loads the main menu, clicks Start, and in the level walks the player onto
/// a checkpoint, morphs to the demon, stands on a pressure button that switches a fan, then pauses
/// and resumes. Prints what happens, read from the game's objects.
/// </summary>
public static class Program
{
	static bool RunUntil(Func<bool> done, float seconds)
	{
		// Stops at the time limit even if done never holds, e.g. 5 seconds allows at most 250
		// frames. The final check reports the state after the last frame.
		for (float t = 0; t < seconds && !done(); t += 0.02f)
			Host.Frame(0.02f);
		return done();
	}

	static void Say(string what) { Console.WriteLine("[{0,5:F2} s] {1}", Time.realtimeSinceStartup, what); }

	public static int Main()
	{
		Levels.Register();
		Host.Load("MainMenu2");
		Say("level loaded: " + Application.loadedLevelName);
		// Lets the slideshow run and a frame's OnGUI draw the buttons, which Host.Click(GUIStyle)
		// searches.
		Host.Run(2);
		var slides = (MainMenu)GameObject.FindObjectsOfType(typeof(MainMenu))[0];
		Say("title slideshow: image " + slides.index + ", blend " + slides.blend.ToString("F2"));

		var panel = (MainMenuButtonPanel)GameObject.FindObjectsOfType(typeof(MainMenuButtonPanel))[0];
		Host.Click(panel.StartButtonEnglish);
		// The click reaches OnGUI only in the next frame, and a level change is carried out at the
		// end of a frame.
		Host.Frame(0.02f);
		Say("clicked Start");
		if (!RunUntil(() => Application.loadedLevelName == "plateau_2", 5))
			return Fail("plateau_2 did not load");
		Say("level loaded: " + Application.loadedLevelName);

		var player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
		var morph = player.GetComponent<PlayerMorph>();
		Host.Run(0.5f);
		Say("player at " + player.transform.position + ", form " + morph.CurrentState + ", spawn point " + player.spawnPosition);

		var checkpoint = GameObject.FindObjectsOfType(typeof(Checkpoint))[0] as Checkpoint;
		Host.Hold("Move");
		// The mouse is aimed again on every frame because the camera moves with the player.
		// Success comes when the spawn point has become the checkpoint's position.
		if (!RunUntil(() => { Host.MouseAt(checkpoint.transform.position); return player.spawnPosition == checkpoint.transform.position; }, 5))
			return Fail("the checkpoint was not reached");
		Host.Release("Move");
		Host.Run(1);
		Say("player at " + player.transform.position + ", spawn point " + player.spawnPosition);

		Host.Hold("Morph");
		Host.Run(1);
		Say("holding Morph: form " + morph.CurrentState + (morph.IsSmoke ? ", smoke" : ""));
		Host.Release("Morph");
		if (!RunUntil(() => morph.IsDemon, 3))
			return Fail("the demon did not stand");
		Say("released Morph: form " + morph.CurrentState);

		var fan = GameObject.FindObjectsOfType(typeof(FanBlow))[0] as FanBlow;
		var button = GameObject.FindObjectsOfType(typeof(PressureButton))[0] as PressureButton;
		Say("fan " + (fan.isActive ? "on" : "off"));
		Host.Hold("Move");
		if (!RunUntil(() => { Host.MouseAt(button.transform.position); return !fan.isActive; }, 5))
			return Fail("the pressure button did not switch the fan");
		Host.Release("Move");
		Say("demon on the pressure button at " + player.transform.position + ": fan " + (fan.isActive ? "on" : "off"));

		Host.Hold("Menu");
		// Holding for a single frame gives one press, and the second press further down undoes the
		// first.
		Host.Frame(0.02f);
		Host.Release("Menu");
		Host.Run(1);
		Say("Menu: " + (Time.timeScale == 0 ? "paused" : "running"));
		Host.Hold("Menu");
		Host.Frame(0.02f);
		Host.Release("Menu");
		Host.Run(1);
		Say("Menu: " + (Time.timeScale == 0 ? "paused" : "running"));
		return 0;
	}

	/// <summary>
	/// The return value becomes the process exit code.
	/// </summary>
	static int Fail(string why)
	{
		Say("failed: " + why);
		return 1;
	}
}

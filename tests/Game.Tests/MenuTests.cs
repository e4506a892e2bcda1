/*
 * Tests for the title slideshow, the main menu panel, the in-game pause menu, level music and the
 * final credits. Each one loads a level by name, clicks buttons by their GUIStyle, presses named
 * inputs and advances time. Results are read back from what the GUI stub recorded on Repaint
 * (Host.Drawn and Host.Buttons), from Application.loadedLevelName and from the Globals settings
 * flags.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
	[Fact]
	public void TitleSlideshowShowsImagesInTurnWithZoomPushAndBlend()
	{
		Level("MainMenu2");
		var slides = Find<MainMenu>();
		Assert.True(Source(slides, "music_menu").isPlaying);
		Host.Run(0.5f);
		// Blend is about 0.5 half a second in, so the first image comes up from black over its
		// first second.
		Assert.Equal(0, slides.index);
		Assert.InRange(slides.blend, 0.45f, 0.55f);
		// Half way through the first image: zoom 1.1 of the screen width, pushed left. It is drawn
		// over a black backdrop and under black bars.
		Host.Run(2.5f);
		var image = Host.Drawn.Where(d => d.texture == slides.images[0]).ElementAt(1).rect;
		Assert.InRange(image.width, 1.09f * Screen.width, 1.11f * Screen.width);
		// A zoom of 1.1 on 1280 makes the image 1408 wide, so a centered one would start at x -64;
		// anything below that shows the push to the left.
		Assert.True(image.x < -0.1f * Screen.width / 2);
		// The next one starts one second of overlap before the six seconds end, from black at its
		// own start zoom.
		while (slides.index == 0)
			Host.Frame(0.02f);
		// Frames of 0.02 s can overshoot the switch, so up to 5.03 s is allowed; 5 s is the
		// six-second image less one second of overlap.
		Assert.InRange(Time.time, 4.99f, 5.03f);
		Assert.Equal(0, slides.blend);
		Assert.Equal(1.1f * Screen.width, Host.Drawn.Where(d => d.texture == slides.images[1]).ElementAt(1).rect.width, 0);
		// The last one fades out over its final second, then the slideshow ends.
		Host.Run(5.5f);
		Assert.InRange(slides.blend, 0.45f, 0.55f);
		Assert.Equal(MainMenu.State.Running, slides.state);
		Host.Run(0.6f);
		Assert.Equal(MainMenu.State.Finished, slides.state);
	}

	[Fact]
	public void StartShowsLoadingHidesTheCursorAndLoadsTheLevelAfterThreeSeconds()
	{
		Level("MainMenu2");
		var panel = Find<MainMenuButtonPanel>();
		Assert.True(Drew(panel.GetComponent<CustomCursor>().cursor));
		Click(panel.StartButtonEnglish);
		// The click hides the custom cursor and draws the loading texture at once, and the level
		// changes between 2.5 s and 3.5 s after it.
		Assert.False(panel.GetComponent<CustomCursor>().IsOn);
		Assert.True(Drew(panel.loading));
		Host.Run(2.5f);
		Assert.Equal("MainMenu2", Application.loadedLevelName);
		Host.Run(1);
		Assert.Equal("plateau_2", Application.loadedLevelName);
	}

	[Fact]
	public void OptionsToggleSoundVoiceAndMusicAndBackReturns()
	{
		Level("MainMenu2");
		var panel = Find<MainMenuButtonPanel>();
		Click(panel.OptionsButtonEnglish);
		// Sound and voice start on and music starts off. Clicking the button that shows a
		// setting's current state flips it, and sound off also sets AudioListener.volume to 0.
		Click(panel.SoundButtonOnEnglish);
		Assert.False(Globals.AudioIsOn);
		Assert.Equal(0, AudioListener.volume);
		Click(panel.VoiceButtonOnEnglish);
		Assert.False(Globals.VoiceIsOn);
		Click(panel.MusicButtonOffEnglish);
		Assert.True(Globals.MusicIsOn);
		Click(panel.BackButtonEnglish);
		Assert.Contains(Host.Buttons, b => b.style == panel.StartButtonEnglish);
	}

	[Fact]
	public void CreditsScrollUpAndComeBack()
	{
		Level("MainMenu2");
		var panel = Find<MainMenuButtonPanel>();
		panel.creditsList = new Texture2D(400, 2000);
		Click(panel.CreditsButtonEnglish);
		// Taken right after the click: within 10 s the list must rise by more than 500 pixels, and
		// within 50 s the panel must show its main buttons again.
		float top = Host.Drawn.Last(d => d.texture == panel.creditsList).rect.y;
		Host.Run(10);
		Assert.True(Host.Drawn.Last(d => d.texture == panel.creditsList).rect.y < top - 500);
		Host.Run(40);
		Assert.Contains(Host.Buttons, b => b.style == panel.CreditsButtonEnglish);
	}

	[Fact]
	public void LanguageSwapsDanishAndEnglishSkins()
	{
		Level("MainMenu2");
		var panel = Find<MainMenuButtonPanel>();
		Click(panel.LanguageButtonEnglish);
		Assert.True(Globals.IsDansk);
		Assert.Contains(Host.Buttons, b => b.style == panel.StartButtonDansk);
		Click(panel.LanguageButtonDansk);
		Assert.False(Globals.IsDansk);
	}

	[Fact]
	public void MenuGoesBackFromASubScreenAndQuitsFromTheMainOne()
	{
		Level("MainMenu2");
		var panel = Find<MainMenuButtonPanel>();
		Click(panel.OptionsButtonEnglish);
		Press("Menu");
		Assert.Contains(Host.Buttons, b => b.style == panel.StartButtonEnglish);
		Assert.False(Host.QuitRequested);
		Press("Menu");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void QuitButtonQuits()
	{
		Level("MainMenu2");
		Click(Find<MainMenuButtonPanel>().QuitButtonEnglish);
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void SettingsSurviveALevelLoad()
	{
		var first = Find<Globals>();
		Globals.AudioIsOn = false;
		Globals.MusicIsOn = true;
		Globals.IsDansk = true;
		Levels.Register();
		// In the stub, LoadLevel only records the level as pending, so frames must run before the
		// load is seen.
		Application.LoadLevel("plateau_2");
		Host.Frame(0.02f);
		Host.Frame(0.02f);
		Assert.Same(first, Assert.Single(Object.FindObjectsOfType(typeof(Globals))));
		Assert.True(Globals.MusicIsOn);
		Assert.True(Globals.IsDansk);
		Assert.False(Globals.AudioIsOn);
		Assert.Equal(0, AudioListener.volume);
	}

	[Fact]
	public void PauseFreezesTimeSilencesOtherSoundsAndLoopsTheMenuClip()
	{
		Level("plateau_2");
		var menu = Find<GameMenu>();
		var ambient = New<AudioSource>("Ambient");
		var off = New<AudioSource>("Off");
		// A source that was already disabled must stay disabled after resume, so pausing restores
		// each source's own enabled state rather than enabling all.
		off.enabled = false;
		var music = Find<BackgroundMusicController>();
		Press("Menu");
		Assert.Equal(0, Time.timeScale);
		Assert.False(ambient.enabled);
		Assert.True(music.audio.enabled);
		var loop = Source(menu, "MenuLoop");
		// Time.timeScale is 0 here, yet the menu loop still plays and reaches about half volume
		// within this second.
		Host.Run(1);
		Assert.True(loop.isPlaying);
		Assert.InRange(loop.volume, 0.4f, 0.6f);
		Click(menu.ResumeGameButtonEnglish);
		Assert.Equal(1, Time.timeScale);
		Assert.True(ambient.enabled);
		Assert.False(off.enabled);
		Assert.False(loop.isPlaying);
	}

	[Fact]
	public void PauseOptionsStartAndStopTheLevelMusic()
	{
		Level("plateau_2");
		var menu = Find<GameMenu>();
		var music = Find<BackgroundMusicController>().audio;
		Press("Menu");
		Click(menu.OptionsButtonEnglish);
		Click(menu.MusicButtonOffEnglish);
		Assert.True(Globals.MusicIsOn);
		Assert.True(music.isPlaying);
		Click(menu.MusicButtonOnEnglish);
		Assert.False(music.isPlaying);
		Click(menu.BackButtonEnglish);
		Assert.Contains(Host.Buttons, b => b.style == menu.ResumeGameButtonEnglish);
	}

	[Fact]
	public void QuitAsksFirstAndYesLoadsTheMainMenuWithTimeRunning()
	{
		Level("plateau_2");
		var menu = Find<GameMenu>();
		Press("Menu");
		Click(menu.QuitToMainMenuButtonEnglish);
		Click(menu.NoButtonEnglish);
		Assert.Equal(1, Time.timeScale);
		Press("Menu");
		Click(menu.QuitToMainMenuButtonEnglish);
		Click(menu.YesButtonEnglish);
		// Quitting to the main menu leaves timeScale at 1, so the menu does not start frozen.
		Assert.Equal("MainMenu2", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void LevelMusicPlaysOnlyWhenMusicIsOn()
	{
		var off = New<BackgroundMusicController>("Music");
		Host.Frame(0.02f);
		Assert.False(off.audio.isPlaying);
		Globals.MusicIsOn = true;
		var on = New<BackgroundMusicController>("Music");
		Host.Frame(0.02f);
		Assert.True(on.audio.isPlaying);
	}

	[Fact]
	public void FinalCreditsFadeOutRollWithMusicAndReturnToTheMainMenu()
	{
		Levels.Register();
		var credits = Levels.Art(New<FinalCreditsScreen>("Credits"));
		credits.gameObject.AddComponent<AudioSource>().clip = new AudioClip("credits", 30);
		credits.menu = New<GameMenu>("GameMenu");
		credits.Activate();
		Host.Frame(0.02f);
		// Activation drops the game menu within one frame, and the fade texture starts fully
		// transparent.
		Assert.True(credits.menu == null);
		Assert.InRange(Host.Drawn.Single(d => d.texture == credits.fadeBlackTexture).color.a, 0, 0.01f);
		Host.Run(10.1f);
		Assert.True(credits.audio.isPlaying);
		Assert.True(Drew(credits.creditsList));
		Host.Run(29);
		// With a 30 s clip set, the main menu has not loaded at 39.1 s but has by 40.6 s.
		Assert.Null(Application.loadedLevelName);
		Host.Run(1.5f);
		Assert.Equal("MainMenu2", Application.loadedLevelName);
	}

	[Fact]
	public void MenuSkipsTheFinalCredits()
	{
		Levels.Register();
		var credits = Levels.Art(New<FinalCreditsScreen>("Credits"));
		credits.gameObject.AddComponent<AudioSource>().clip = new AudioClip("credits", 30);
		credits.Activate();
		Press("Menu");
		// Menu does nothing during the first 10 s; after that it skips straight to the main menu.
		Assert.Null(Application.loadedLevelName);
		Host.Run(10.1f);
		Press("Menu");
		Assert.Equal("MainMenu2", Application.loadedLevelName);
	}
}

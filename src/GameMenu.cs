/*
 * Pauses and resumes the game with the Menu button and draws the pause menu while paused. Freeze
 * stops time, disables the audio sources that are playing and records them, then starts the menu
 * loop. Thaw restores time, re-enables only the recorded sources and stops the loop. OnGUI picks
 * English or Dansk button styles from Globals, then draws one of three screens by menuState: the
 * main pause menu, the sound, voice and music options, or a yes/no confirmation for quitting.
 * Resume, No and Yes all call Thaw, and Yes also loads MainMenu2.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMenu : MonoBehaviour {
	
	/// <summary>
	/// Buttons are drawn with an empty label, so each style's background image is the whole button;
	/// each one needs a matching English and Dansk entry.
	/// </summary>
	public GUIStyle ResumeGameButtonEnglish;
	public GUIStyle StartButtonEnglish;
	public GUIStyle OptionsButtonEnglish;
	public GUIStyle QuitToMainMenuButtonEnglish; 
	public GUIStyle SoundButtonOnEnglish; 
	public GUIStyle VoiceButtonOnEnglish; 
	public GUIStyle SoundButtonOffEnglish; 
	public GUIStyle VoiceButtonOffEnglish; 
	public GUIStyle MusicButtonOnEnglish; 
	public GUIStyle MusicButtonOffEnglish; 
	public GUIStyle BackButtonEnglish;
	public GUIStyle YesButtonEnglish;
	public GUIStyle NoButtonEnglish;
	
	public GUIStyle ResumeGameButtonDansk;
	public GUIStyle StartButtonDansk;
	public GUIStyle OptionsButtonDansk;
	public GUIStyle QuitToMainMenuButtonDansk; 
	public GUIStyle SoundButtonOnDansk; 
	public GUIStyle VoiceButtonOnDansk; 
	public GUIStyle SoundButtonOffDansk; 
	public GUIStyle VoiceButtonOffDansk; 
	public GUIStyle MusicButtonOnDansk; 
	public GUIStyle MusicButtonOffDansk; 
	public GUIStyle BackButtonDansk;
	public GUIStyle YesButtonDansk;
	public GUIStyle NoButtonDansk;
	
	enum State {
		GameMenu,
		OptionsMenu,
		LeaveGameMenu
	}
	
	public Texture2D fadeBlackTexture;
	public Texture2D Logo;
	
	/// <summary>
	/// Fetched from this GameObject in Start; every click sound and the menu loop go through it.
	/// </summary>
	JukeBox jukeBox = null;
	
	/// <summary>
	/// True while playing: OnGUI draws nothing, and a Menu press freezes the game.
	/// </summary>
	bool gameIsRunning;
	
	State menuState = State.GameMenu;
	
	/// <summary>
	/// Holds the sources that Freeze turned off, so that Thaw turns back on only those and leaves
	/// sources that were already disabled as they were.
	/// </summary>
	List<AudioSource> silenced = new List<AudioSource>();
	
	// Use this for initialization
	void Start () {
		menuState = State.GameMenu;
		gameIsRunning = true;
		jukeBox = GetComponent<JukeBox>();
	}
	
	// Update is called once per frame
	void Update () {
		
		// Update still runs at timeScale 0, so the same button both pauses and resumes.
		if (Input.GetButtonDown("Menu")) {
			if (gameIsRunning) {	
				Freeze();
			}
			else {
				Thaw();
			}
		}
	}
	
	void Freeze() {
		gameIsRunning = false;
		// With timeScale 0, Time.deltaTime becomes 0 and physics steps stop, so gameplay halts
		// while OnGUI keeps drawing.
		Time.timeScale = 0;
		menuState = State.GameMenu;
		
		// FindObjectsOfTypeAll also returns sources on inactive objects; the enabled check skips
		// sources that are already off, so they are never recorded.
		AudioSource[] audios = FindObjectsOfTypeAll(typeof(AudioSource)) as AudioSource[];
		foreach (AudioSource a in audios) {
			// The menu's own source stays on for the menu loop and click sounds, and sources that
			// carry a BackgroundMusicController keep playing under the pause.
			if (a.enabled && a.gameObject != gameObject && a.GetComponent<BackgroundMusicController>() == null) {
				a.enabled = false;
				silenced.Add(a);
			}
		}
		jukeBox.LoopClip("MenuLoop", 2f);
	}
	
	/// <summary>
	/// Reached from the Menu button and from the Resume, No and Yes buttons; it does not reset
	/// menuState, but Freeze does on the next pause.
	/// </summary>
	void Thaw() {
		gameIsRunning = true;
		Time.timeScale = 1;
		
		// Resuming re-enables the audio sources that the pause silenced, and no others.
		AudioSource[] offAudios = FindObjectsOfTypeAll(typeof(AudioSource)) as AudioSource[];
		foreach (AudioSource a in offAudios) {
			if (silenced.Contains(a)) {
				a.enabled = true;
			}
		}
		// Clearing the list keeps a later Thaw from re-enabling a source that other code has
		// disabled since this pause.
		silenced.Clear();
		
		// Ends the MenuLoop started in Freeze.
		jukeBox.StopAllLoops();
	}
	
	void OnGUI () {
		if (gameIsRunning) {
			return;	
		}
					
		GUIStyle ResumeGameButton;
		GUIStyle StartButton;
		GUIStyle OptionsButton;
		GUIStyle QuitToMainMenuButton;
		GUIStyle SoundButtonOn;
		GUIStyle VoiceButtonOn;
		GUIStyle SoundButtonOff;
		GUIStyle VoiceButtonOff;
		GUIStyle MusicButtonOn;
		GUIStyle MusicButtonOff;
		GUIStyle BackButton;
		GUIStyle YesButton;
		GUIStyle NoButton;
			
		// Copies one language's styles into locals, so the drawing code below is shared by both
		// languages.
		if (Globals.IsDansk) {
			ResumeGameButton = ResumeGameButtonDansk;
			StartButton = StartButtonDansk;
			OptionsButton = OptionsButtonDansk;
			QuitToMainMenuButton = QuitToMainMenuButtonDansk; 
			SoundButtonOn = SoundButtonOnDansk ; 
			VoiceButtonOn = VoiceButtonOnDansk; 
			SoundButtonOff = SoundButtonOffDansk; 
			VoiceButtonOff = VoiceButtonOffDansk; 
			MusicButtonOn = MusicButtonOnDansk ; 
			MusicButtonOff = MusicButtonOffDansk ; 
			BackButton = BackButtonDansk;
			YesButton = YesButtonDansk;
			NoButton = NoButtonDansk;
		} else {
			ResumeGameButton = ResumeGameButtonEnglish;
			StartButton = StartButtonEnglish;
			OptionsButton = OptionsButtonEnglish;
			QuitToMainMenuButton = QuitToMainMenuButtonEnglish; 
			SoundButtonOn = SoundButtonOnEnglish ; 
			VoiceButtonOn = VoiceButtonOnEnglish; 
			SoundButtonOff = SoundButtonOffEnglish; 
			VoiceButtonOff = VoiceButtonOffEnglish; 
			MusicButtonOn = MusicButtonOnEnglish ; 
			MusicButtonOff = MusicButtonOffEnglish ; 
			BackButton = BackButtonEnglish;
			YesButton = YesButtonEnglish;
			NoButton = NoButtonEnglish;
		}
		GUI.depth = -1000;
		// Darkens the whole screen with 65% black behind the buttons.
		Color fadeColor = new Color(0, 0, 0, 0.65f);
		GUI.color = fadeColor;
					
		Rect fillMainMenuBackground = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(fillMainMenuBackground, fadeBlackTexture);
		
		GUI.depth = 0;
		GUI.color = Color.white;
		
		
		// Every button is sized from ResumeGameButton's normal background, so that texture must be
		// set and the other styles' images should match it.
		int buttonWidth = ResumeGameButton.normal.background.width;
		int buttonHeight = ResumeGameButton.normal.background.height;
		
		int width = buttonWidth;
		int logoOffset = 100;
		// Three buttons, two logo gaps and the logo. For example, 80-pixel buttons and a 200-pixel
		// logo give 240 + 200 + 200 = 640, and the group is centred on screen.
		int height = buttonHeight * 3 + logoOffset * 2 + Logo.height;
		
		switch (menuState) {
		case State.GameMenu:
			Rect menuGroup = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);
			GUI.BeginGroup (menuGroup);
			
			Rect resumeGameButton = new Rect(0, buttonHeight * 0, buttonWidth, buttonHeight);
			// GUI.Button returns true on the frame of the click, so each handler runs once per
			// press.
			if (GUI.Button (resumeGameButton, "", ResumeGameButton)) {
				jukeBox.PlayClip("MenuHighlight");
				Thaw();
			}	

			
			Rect optionsButton = new Rect(0, buttonHeight * 1, buttonWidth, buttonHeight);
			if (GUI.Button (optionsButton, "", OptionsButton)) {
				jukeBox.PlayClip("MenuHighlight");
				// The new screen is drawn from the next OnGUI pass.
				menuState = State.OptionsMenu;
			}
		
			Rect leaveGameButton = new Rect(0, buttonHeight * 2, buttonWidth, buttonHeight);
			if (GUI.Button (leaveGameButton, "", QuitToMainMenuButton)) {
				jukeBox.PlayClip("MenuHighlight");
				menuState = State.LeaveGameMenu;
			}
			
			// The logo is centred under the three buttons, one logoOffset below the last one.
			Rect logoRect = new Rect(buttonWidth / 2 - Logo.width / 2, buttonHeight * 3 + logoOffset, Logo.width, Logo.height);
			GUI.DrawTexture(logoRect, Logo);
			
			GUI.EndGroup();
			
			break;
		case State.OptionsMenu:
			int optionsWidth = buttonWidth;
			// The group is five rows tall, but only rows 0, 1, 2 and 4 hold buttons, leaving row 3
			// as a gap above Back.
			int optionsHeight = buttonHeight * 5;
			
			Rect optionsGroup = new Rect((Screen.width - optionsWidth) / 2, (Screen.height - optionsHeight) / 2, optionsWidth, optionsHeight);
			GUI.BeginGroup (optionsGroup);
			
			// The style follows the current setting, so the button shows its on or off image.
			GUIStyle tmpSoundButton = Globals.AudioIsOn ? SoundButtonOn : SoundButtonOff;
			Rect soundButton = new Rect(0, buttonHeight * 0, buttonWidth, buttonHeight);
			if (GUI.Button (soundButton, "", tmpSoundButton)) {
				// The AudioIsOn setter also sets AudioListener.volume to 1 or 0, so this mutes or
				// unmutes everything at once.
				Globals.AudioIsOn = !Globals.AudioIsOn;
				jukeBox.PlayClip("MenuHighlight");
			}
			
			GUIStyle tmpVoiceButton = Globals.VoiceIsOn ? VoiceButtonOn : VoiceButtonOff;
			Rect voiceButton = new Rect(0, buttonHeight * 1, buttonWidth, buttonHeight);
			if (GUI.Button (voiceButton, "", tmpVoiceButton)) {
				// This only flips the stored flag; nothing here acts on it.
				Globals.VoiceIsOn = !Globals.VoiceIsOn;
				jukeBox.PlayClip("MenuHighlight");
			}
			
			GUIStyle tmpMusicButton = Globals.MusicIsOn ? MusicButtonOn : MusicButtonOff;
			Rect music = new Rect(0, buttonHeight * 2, buttonWidth, buttonHeight);
			if (GUI.Button (music, "", tmpMusicButton)) {
				Globals.MusicIsOn = !Globals.MusicIsOn;
				jukeBox.PlayClip("MenuHighlight");
				// FindObjectsOfType returns only active controllers; each one is started or
				// stopped at once to match the new setting.
				Object[] backgroundMusicControllers = GameObject.FindObjectsOfType(typeof(BackgroundMusicController));
				foreach (BackgroundMusicController bmc in backgroundMusicControllers) {
					if (Globals.MusicIsOn) {
						bmc.Play();
					}
					else {
						bmc.Stop();
					}
				}
			}
			
			Rect optionsBackButton = new Rect(0, buttonHeight * 4, buttonWidth, buttonHeight);
			if (GUI.Button (optionsBackButton, "", BackButton)) {
				menuState = State.GameMenu;
				jukeBox.PlayClip("MenuHighlight");
			}
			
			GUI.EndGroup();
			break;
		case State.LeaveGameMenu:
			// Uses the same centred group as the main pause menu, so the buttons stay where they
			// were.
			Rect leaveGameSelectionGroup = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);
			GUI.BeginGroup (leaveGameSelectionGroup);
			
			Color grayOut = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			// The three main buttons are drawn grey as plain textures rather than buttons, so they
			// show but cannot be clicked.
			GUI.color = grayOut;
			
			Rect resumeGameButton2 = new Rect(0, buttonHeight * 0, buttonWidth, buttonHeight);
			GUI.DrawTexture(resumeGameButton2, ResumeGameButton.normal.background);
			
			Rect optionsButton2 = new Rect(0, buttonHeight * 1, buttonWidth, buttonHeight);
			GUI.DrawTexture(optionsButton2, OptionsButton.normal.background);
			
			Rect leaveGameButton2 = new Rect(0, buttonHeight * 2, buttonWidth, buttonHeight);
			GUI.DrawTexture(leaveGameButton2, QuitToMainMenuButton.normal.background);
			
			GUI.color = Color.white;
			
			// Yes and No split row 3, each half a button wide.
			Rect yesButton = new Rect(0, buttonHeight * 3, buttonWidth / 2, buttonHeight);
			if (GUI.Button (yesButton, "", YesButton)) {
				jukeBox.PlayClip("MenuHighlight");
				// Thaw runs before the load because Time.timeScale is global and would otherwise
				// stay at 0 in the next scene.
				Thaw();
				Application.LoadLevel("MainMenu2");
			}
			
			Rect noButton = new Rect(buttonWidth / 2, buttonHeight * 3, buttonWidth / 2, buttonHeight);
			if (GUI.Button (noButton, "", NoButton)) {
				jukeBox.PlayClip("MenuHighlight");
				// No resumes play directly rather than returning to the pause menu.
				Thaw();
			}
		
			Rect logoRect2 = new Rect(buttonWidth / 2 - Logo.width / 2, buttonHeight * 3 + logoOffset, Logo.width, Logo.height);
			GUI.DrawTexture(logoRect2, Logo);

			GUI.EndGroup();
			break;
		}
		
	}
}

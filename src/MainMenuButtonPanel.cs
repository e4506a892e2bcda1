/*
 * Draws the main menu's button bar and its options, credits and loading screens with Unity's
 * immediate-mode GUI, showing only the screen named by a private state field. Each OnGUI call
 * picks the Danish or English style set from Globals.IsDansk and sizes every button from the start
 * button's background texture. Update lets the "Menu" input quit from the main screen or return to
 * it from any other screen. The loading screen fades to black over three seconds of repainted
 * frames, then loads the "plateau_2" level. Option toggles are kept in Globals, and clicks play
 * "MenuHighlight" through the JukeBox on the same object.
 */
using UnityEngine;
using System.Collections;

public class MainMenuButtonPanel : MonoBehaviour {
	
	// Crazy skins for buttons
	public GUIStyle StartButtonEnglish;
	public GUIStyle OptionsButtonEnglish;
	public GUIStyle QuitButtonEnglish;
	public GUIStyle CreditsButtonEnglish;
	public GUIStyle SoundButtonOnEnglish;
	public GUIStyle VoiceButtonOnEnglish;
	public GUIStyle SoundButtonOffEnglish;
	public GUIStyle VoiceButtonOffEnglish;
	public GUIStyle MusicButtonOnEnglish;
	public GUIStyle MusicButtonOffEnglish;
	public GUIStyle BackButtonEnglish;
	public GUIStyle LanguageButtonEnglish;
	
	public GUIStyle StartButtonDansk;
	public GUIStyle OptionsButtonDansk;
	public GUIStyle QuitButtonDansk;
	public GUIStyle CreditsButtonDansk;
	public GUIStyle SoundButtonOnDansk;
	public GUIStyle VoiceButtonOnDansk;
	public GUIStyle SoundButtonOffDansk;
	public GUIStyle VoiceButtonOffDansk;
	public GUIStyle MusicButtonOnDansk;
	public GUIStyle MusicButtonOffDansk;
	public GUIStyle BackButtonDansk;
	public GUIStyle LanguageButtonDansk;
	
	
	// background black texture
	public Texture2D fadeBlackTexture;
	
	// Credits level
	public Texture2D creditsList;
	
	// Loading screen
	public Texture2D loading;
	
	/// <summary>
	/// Never assigned before the first OnGUI call, so it starts as MainMenu, the enum's first
	/// member.
	/// </summary>
	private State state;
	private JukeBox jukeBox;
	enum State {MainMenu, Options, Credits, Loading}
	
	private float creditsPos;
	private float loadingTimer;
	
	// Use this for initialization
	void Start () 
	{
		// Update and OnGUI call PlayClip on this, so the same GameObject needs a JukeBox
		// component.
		jukeBox = GetComponent<JukeBox>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetButtonDown("Menu"))
		{
			if (state == State.MainMenu)
			{
				Application.Quit();
			}
			else
			{
				jukeBox.PlayClip("MenuHighlight");
				state = State.MainMenu;
			}
		}
	}
	
	void OnGUI ()
	{
		// Button skins depend on language
		GUIStyle startButton;
		GUIStyle optionsButton;
		GUIStyle quitButton;
		GUIStyle creditsButton;
		GUIStyle soundButtonOn;
		GUIStyle voiceButtonOn;
		GUIStyle soundButtonOff;
		GUIStyle voiceButtonOff;
		GUIStyle musicButtonOn;
		GUIStyle musicButtonOff;
		GUIStyle backButton;
		GUIStyle languageButton;
	
		if(Globals.IsDansk)
		{
			startButton = StartButtonDansk;
			optionsButton = OptionsButtonDansk;
			quitButton = QuitButtonDansk;
			creditsButton = CreditsButtonDansk;
			soundButtonOn = SoundButtonOnDansk;
			voiceButtonOn = VoiceButtonOnDansk;
			soundButtonOff = SoundButtonOffDansk;
			voiceButtonOff = VoiceButtonOffDansk;
			musicButtonOn = MusicButtonOnDansk;
			musicButtonOff = MusicButtonOffDansk;
			backButton = BackButtonDansk;
			languageButton = LanguageButtonDansk;
		}
		else
		{
			startButton = StartButtonEnglish;
			optionsButton = OptionsButtonEnglish;
			quitButton = QuitButtonEnglish;
			creditsButton = CreditsButtonEnglish;
			soundButtonOn = SoundButtonOnEnglish;
			voiceButtonOn = VoiceButtonOnEnglish;
			soundButtonOff = SoundButtonOffEnglish;
			voiceButtonOff = VoiceButtonOffEnglish;
			musicButtonOn = MusicButtonOnEnglish;
			musicButtonOff = MusicButtonOffEnglish;
			backButton = BackButtonEnglish;
			languageButton = LanguageButtonEnglish;
			
		}
		
		
		// A lower depth draws in front, so this panel appears over MainMenu's slideshow, which
		// uses depth 10.
		GUI.depth=9;
		// Integer division gives five equal slots across the screen; for example, 1366 pixels
		// gives 273 per button, and the leftover pixel stays empty.
		int width = Screen.width/5;
		
		// Keeps the start button background's aspect ratio, and every button in every screen
		// shares this size; for example, a 400x200 background at width 273 gives 273/400*200 =
		// 136.5, which truncates to 136.
		int height = (int)(width/(float)startButton.normal.background.width * startButton.normal.background.height);
		
		switch(state)
		{
		
		// LOADING STATE
		case State.Loading:
			{
				// Centred at the image's own pixel size, without scaling to the screen.
				Rect loadingImage = new Rect ((Screen.width - loading.width)/2, (Screen.height - loading.height)/2, loading.width, loading.height);
				// Alpha eases from 0 to 1 as loadingTimer goes from 0 to 3 seconds, and SmoothStep
				// holds it at 1 after that.
				Color col = new Color (0,0,0, Mathf.SmoothStep(0, 1, loadingTimer/3));
				GUI.color = col;
				Rect bkgd = new Rect (0, 0, Screen.width, Screen.height);
				GUI.DrawTexture(bkgd, fadeBlackTexture);
				
				GUI.color = Color.white;
				GUI.DrawTexture(loadingImage, loading);
				
				// OnGUI runs several times per frame (layout and repaint events), so the timer
				// advances on the repaint alone.
				if (loadingTimer > 3)
				{
					Application.LoadLevel("plateau_2");
				}
				else if (Event.current.type == EventType.Repaint)
				{
					loadingTimer += Time.deltaTime;
				}
			}
			break;
		case State.MainMenu:
		{
			int w = width * 5;
			int h = height;
			// The group is five button widths wide and rests on the bottom edge of the screen, so
			// the buttons' local coordinates run from the group's corner.
			Rect center = new Rect ((Screen.width - w)/2, Screen.height - h, w, h);
			GUI.BeginGroup (center);
				
				
				Rect startRect = new Rect (width * 0, 0, width, height);
				
				if (GUI.Button(startRect, "", startButton))
				{
					this.jukeBox.PlayClip("MenuHighlight");
					Rect loadingImage = new Rect ((Screen.width - loading.width)/2, (Screen.height - loading.height)/2, loading.width, loading.height);
					GUI.color = Color.black;
					Rect bkgd = new Rect (0, 0, Screen.width, Screen.height);
					GUI.DrawTexture(bkgd, fadeBlackTexture);
				
					GUI.color = Color.white;
					GUI.DrawTexture(loadingImage, loading);
					
					// Hides the custom cursor before the level change, and the next OnGUI calls
					// run the Loading case that fades the screen out.
					this.GetComponent<CustomCursor>().IsOn = false;
					
					state = State.Loading;
				}
				
			
				Rect optionsRect = new Rect (width * 1, 0, width, height);
				if (GUI.Button(optionsRect, "", optionsButton))
				{
					this.jukeBox.PlayClip("MenuHighlight");
					
					if(state == State.Options)
					{
					state = State.MainMenu;
					}
					else
					{
						state = State.Options;
					}
				}
				
				Rect creditsRect = new Rect (width * 2, 0, width, height);
				if (GUI.Button(creditsRect, "", creditsButton))
				{
					this.jukeBox.PlayClip("MenuHighlight");
					if(state == State.Credits)
					{
						state = State.MainMenu;
					}
					else
					{
						state = State.Credits;
					}
					
				}
				
				Rect quitRect = new Rect (width * 3, 0, width, height);
				if (GUI.Button(quitRect, "", quitButton))
				{
					Application.Quit();
				}
				
				Rect languageRect = new Rect (width * 4, 0, width, height);
				if (GUI.Button(languageRect, "", languageButton))
				{
					this.jukeBox.PlayClip("MenuHighlight");
					
					// The new language takes effect on the next OnGUI call, because the styles are
					// chosen at the top of each call.
					Globals.IsDansk = !Globals.IsDansk;
				}
			GUI.EndGroup();
		}
			
		
		break;
			
		// OPTIONS STATE
		case State.Options:
			{
			
			int w = width;
			// This is a column of five rows: rows 0 to 2 hold the audio toggles, row 3 stays empty
			// as a gap, and row 4 holds the back button.
			int h = height * 5;
			Rect center = new Rect ((Screen.width - w)/2, (Screen.height - h)/2, w, h);
			GUI.BeginGroup (center);
				
				// The style shows the current setting, so after a click the button switches
				// between its On and Off style on the next call.
				GUIStyle audioButton = Globals.AudioIsOn ? soundButtonOn : soundButtonOff;
				Rect audioRect = new Rect (0, height*0, width, height);
				if (GUI.Button(audioRect, "", audioButton))
				{
					Globals.AudioIsOn = !Globals.AudioIsOn;
					this.jukeBox.PlayClip("MenuHighlight");
				}
				
				GUIStyle voiceButton = Globals.VoiceIsOn ? voiceButtonOn : voiceButtonOff;
				Rect voiceRect = new Rect (0, height*1, width, height);
				if (GUI.Button(voiceRect, "", voiceButton))
				{
					Globals.VoiceIsOn = !Globals.VoiceIsOn;
					this.jukeBox.PlayClip("MenuHighlight");
				}
				
				GUIStyle musicButton = Globals.MusicIsOn ? musicButtonOn : musicButtonOff;
				Rect musicRect = new Rect (0, height*2, width, height);
				if (GUI.Button(musicRect, "", musicButton))
				{
					Globals.MusicIsOn = !Globals.MusicIsOn;
					this.jukeBox.PlayClip("MenuHighlight");
				}
				
				
				Rect backRect = new Rect (0, height*4, width, height);
				if (GUI.Button(backRect, "", backButton))
				{
					state = State.MainMenu;
					jukeBox.PlayClip("MenuHighlight");
				}
				
			GUI.EndGroup();
			
			break;
			}
			
		case State.Credits:
			{
				// The list is drawn at its native width inside a full-height group, so the
				// multiplier below is always 1 and creditHeight equals the texture height.
				float w = creditsList.width;
				float h = Screen.height;
				
				Rect center = new Rect ((int)(Screen.width - w)/2, (int)(Screen.height - h)/2, (int)w, (int)h);
				float multiplier = w/creditsList.width;
				float creditHeight = multiplier * creditsList.height;
				
				
				// A 65% opaque black overlay dims the menu behind the credits.
				Color col = new Color (0,0,0, 0.65f);
				GUI.color = col;
				Rect bkgd = new Rect (0, 0, Screen.width, Screen.height);
				GUI.DrawTexture(bkgd, fadeBlackTexture);
				
				GUI.color = Color.white;
				GUI.BeginGroup (center);
				// The list's top starts at the group's bottom edge (y = h) and rises by
				// creditsPos.
				Rect c = new Rect (0, -(int)creditsPos + h, w, creditHeight);
				GUI.DrawTexture(c, creditsList);
				GUI.EndGroup();
				
				if (Event.current.type == EventType.Repaint)
					creditsPos += Time.deltaTime * creditHeight * 0.03f;
				
				// Once the list's bottom, at h - creditsPos + creditHeight, is above the top edge,
				// the menu returns and creditsPos is reset so the next visit starts from the
				// bottom.
				if (creditsPos  > creditHeight + h)
				{
					state = State.MainMenu;
					creditsPos = 0;
				}
				
				break;
			}
		}
		
		
	}
	
	IEnumerator StartGame()
	{
		DontDestroyOnLoad(this);
		
		print("Loading...");
		
		// Starts the asynchronous load of "plateau_2", and the coroutine then yields until that
		// operation completes.
		AsyncOperation async = Application.LoadLevelAsync("plateau_2");
		
		print ("Loading complete");
		yield return async;
	}
	
	/// <summary>
	/// Loads the named level asynchronously, and the coroutine ends when the AsyncOperation
	/// finishes.
	/// </summary>
	IEnumerator LoadLevelWithProgress(string levelToLoad)
    {
        AsyncOperation async = Application.LoadLevelAsync( levelToLoad );
        yield return async;
    }

}

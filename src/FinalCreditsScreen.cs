/*
 * Plays the ending sequence once Activate is called. The screen first fades to black, and after
 * ten seconds of repaints the credits texture scrolls upward while the attached audio plays. When
 * that audio stops, or Menu is pressed during the credits, the MainMenu2 scene loads. Every phase
 * is driven by the state field and a single timer, which is reset when the credits begin.
 */
using UnityEngine;


public class FinalCreditsScreen : Activateable
{
	enum State
	{
		Credits,
		ToBeContinued,
		Stopped,
		FadeOut
	}
	
	public Texture2D fadeBlackTexture = null;
	public Texture2D textBox = null;
	public Texture2D creditsList = null;
	public GameMenu menu;
	
	State state = State.Stopped;
	float timer = 0f;
	const float fadeOutDuration = 2f;
		
	void Update ()
	{
		if (state == State.Credits
			&& Input.GetButtonDown ("Menu")) {
			Application.LoadLevel("MainMenu2");
		}
	}
	
    public override void Activate () {
		// Destroying the GameMenu component stops its Update, so Menu presses can no longer pause
		// the game during the ending.
		state = State.FadeOut;	
		Destroy(menu);
    }
	
	void OnGUI ()
	{
		switch (state) {
		case State.Stopped:
			break;
		case State.FadeOut:
			// Alpha eases from 0 to 1 over the first 2 seconds and then holds at 1. For example,
			// at timer 1 the input is 0.5 and SmoothStep also gives 0.5.
			float alpha = Mathf.SmoothStep(0, 1.0f, Mathf.Min(timer, fadeOutDuration) / fadeOutDuration);
			Color fadeColor = new Color(0, 0, 0, alpha);
			GUI.color = fadeColor;
			
			Rect screen = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(screen, fadeBlackTexture);
			
			Rect textBoxRect = new Rect((Screen.width - textBox.width) / 2, (Screen.height - textBox.height) / 2, textBox.width, textBox.height);
			GUI.color = Color.white;
			
			// OnGUI runs once for each GUI event, so the timer advances on the repaint alone.
			if (Event.current.type == EventType.Repaint)
				timer += Time.deltaTime;
			// The fade holds until 10 seconds of repaint time have passed; the timer then restarts
			// at 0 and is reused as the scroll offset for the credits.
			if (timer > 10f) {
				state = State.Credits;
				timer = 0;
				
				audio.Play();
				audio.maxVolume = 1;
				audio.volume = 1;
			}
			
			break;
		case State.Credits:
			GUI.color = Color.black;
			
			Rect backgroundForCreditsList = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(backgroundForCreditsList, fadeBlackTexture);
			
			
			float creditsListWidth = creditsList.width;
			float creditsListHeight = Screen.height;
			
			// Display the credits list
			Rect creditsListRect =  new Rect((int)(Screen.width - creditsListWidth) / 2, (int)(Screen.height - creditsListHeight) / 2, (int)creditsListWidth, (int)creditsListHeight);
			
			// creditsListWidth is the texture's own width, so the ratio is 1 and scaledHeight
			// equals the texture height.
			float scaledHeight = creditsListWidth / creditsList.width * creditsList.height;
			
			Color dimColor = new Color(0, 0, 0, 0.65f);
			GUI.color = dimColor;
			
			Rect fillMainMenuBackground = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(fillMainMenuBackground, fadeBlackTexture);
			
			GUI.color = Color.white;
			GUI.BeginGroup(creditsListRect);
			// At timer 0 the texture's top sits at the group's bottom edge, and it moves up one
			// pixel per unit of timer.
			Rect scrolledTexture = new Rect(0, -(int)timer + creditsListHeight, creditsListWidth, scaledHeight);
			GUI.DrawTexture(scrolledTexture, creditsList);
			GUI.EndGroup();
			
			if (Event.current.type == EventType.Repaint)
				timer += Time.deltaTime * scaledHeight * 0.015f;
			
			// The credits end with the music, however far the list has scrolled.
			if (!audio.isPlaying) {
				Application.LoadLevel("MainMenu2");
			}
			
			break;
		}
	}
}

using UnityEngine;

/// <summary>
/// A level's music; it starts with the level when music is on, and the pause menu leaves it playing.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BackgroundMusicController : MonoBehaviour {
	
	void Start () {
		if (Globals.MusicIsOn)
			Play();
	}
	
	public void Play() {
		audio.Play();
	}
	
	public void Stop() {
		audio.Stop();
	}
}

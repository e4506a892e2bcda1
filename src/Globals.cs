/*
 * Keeps settings in one instance that survives scene loads; the static properties read and write
 * its fields, and setting AudioIsOn also sets AudioListener.volume to 1 or 0.
 */
using UnityEngine;

public class Globals : MonoBehaviour {
	
	bool audioIsOn = false;
	bool voiceIsOn = false;
	bool musicIsOn = false;
	private bool isDansk = true;
	
	static Globals instance;
	
	public static bool AudioIsOn {
		get {
			return instance.audioIsOn;
		}
		set {
			instance.audioIsOn = value;
			if (value) {
				AudioListener.volume = 1.0f;
			} else {
				AudioListener.volume = 0.0f;
			}
		}
	}
	
	public static bool VoiceIsOn {
		get {
			return instance.voiceIsOn;
		}
		set {
			instance.voiceIsOn = value;
		}
	}
	
	public static bool MusicIsOn {
		get {
			return instance.musicIsOn;
		}
		set {
			instance.musicIsOn = value;
		}
	}
	
	public static bool IsDansk {
		get {
			return instance.isDansk;
		}
		set {
			instance.isDansk = value;
		}
	}
		
	void Awake () 
	{
		// A copy that arrives with a later scene reapplies the stored audio state to the listener
		// and destroys itself, so the first instance's settings persist.
		if (instance != null)
		{
			if (instance.audioIsOn) {
				AudioListener.volume = 1.0f;
			} else {
				AudioListener.volume = 0.0f;
			}
			Destroy(this);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(this);
			// These values replace the field initialisers for the surviving instance: audio and
			// voice start on, music starts off, and the language is English.
			audioIsOn = true;
			voiceIsOn = true;
			musicIsOn = false;
			isDansk = false;
		}
	}
}

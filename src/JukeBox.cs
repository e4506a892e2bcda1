using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays named clips from its own GameObject, one AudioSource per clip, made the first time the clip
/// is asked for.
/// </summary>
public class JukeBox : MonoBehaviour {
	
	public AudioClip[] clips;
	
	List<AudioSource> loops = new List<AudioSource>();
	
	AudioSource Source(string clipName) {
		foreach (var s in GetComponents<AudioSource>())
			if (s.clip != null && s.clip.name == clipName)
				return s;
		
		foreach (var c in clips) {
			if (c.name == clipName) {
				var s = gameObject.AddComponent<AudioSource>();
				s.clip = c;
				return s;
			}
		}
		Debug.LogError("JukeBox has no clip " + clipName, this);
		return null;
	}
	
	public void PlayClip(string clipName) {
		PlayClip(clipName, 1f);
	}
	
	public void PlayClip(string clipName, float volume) {
		var s = Source(clipName);
		if (s == null)
			return;
		s.loop = false;
		s.volume = volume;
		s.Play();
	}
	
	/// <summary>
	/// Loops the clip, fading it in over fadeIn seconds of real time, so it also fades while the
	/// game is paused.
	/// </summary>
	public void LoopClip(string clipName, float fadeIn) {
		var s = Source(clipName);
		if (s == null)
			return;
		s.loop = true;
		s.volume = 0;
		s.Play();
		loops.Add(s);
		StartCoroutine(FadeIn(s, fadeIn));
	}
	
	IEnumerator FadeIn(AudioSource s, float fadeIn) {
		float start = Time.realtimeSinceStartup;
		while (s.isPlaying && s.volume < 1) {
			s.volume = Mathf.Clamp01((Time.realtimeSinceStartup - start) / fadeIn);
			yield return null;
		}
	}
	
	public void StopAllLoops() {
		foreach (var s in loops)
			s.Stop();
		loops.Clear();
	}
}

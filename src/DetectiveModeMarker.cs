/*
 * Tints the renderer's last material with the weaver's colour times its WeaveFactor and fader,
 * which MathEx.CountDown changes each frame once FadeOut is called; weaver must be set before the
 * first Update.
 */
using UnityEngine;

public class DetectiveModeMarker : MonoBehaviour {

	public int value;
	
	[HideInInspector]
	public PlaneWeave weaver;
	
	Material detectiveMode;
	
	bool fadingOut;
	float fader = 1.0f;
	
	// Use this for initialization
	void Start () {
		detectiveMode = renderer.materials[renderer.materials.Length - 1];
		
		Color color = renderer.material.color;
		color.a = 1.0f;
		renderer.material.color = color;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (fadingOut) {
			MathEx.CountDown(ref fader);
		}
		
		detectiveMode.color = weaver.color * weaver.WeaveFactor * fader;
	}
	
	public void FadeOut() {
		fadingOut = true;
	}
}

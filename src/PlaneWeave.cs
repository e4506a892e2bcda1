using UnityEngine;

/// <summary>
/// The spirit overlay: a colour and a weave factor from 0 to 1 that flickers smoothly, read by the
/// markers, the girl's spirit material and the soul batteries.
/// </summary>
public class PlaneWeave : MonoBehaviour {
	
	public Color color = Color.white;
	public Material detectiveModeMaterial;
	public float flickerSpeed = 1000f;
	
	float weaveFactor;
	
	public float WeaveFactor {
		get { return weaveFactor; }
	}
	
	void Start () {
		Update();
	}
	
	void Update () {
		weaveFactor = Mathf.Clamp01(SmoothRandom.Get(flickerSpeed));
		// Markers read their weaver from their first Update on, later ones too.
		foreach (DetectiveModeMarker marker in FindObjectsOfType(typeof(DetectiveModeMarker)))
			marker.weaver = this;
	}
}

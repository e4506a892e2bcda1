using UnityEngine;

[RequireComponent(typeof(CogTurner))]
public class CogTurnerAdjuster : Activateable {
	public float amplify;
	CogTurner turner;
	// Use this for initialization
	void Start () {
		turner = GetComponent<CogTurner>();
	}

	/// <summary>
	/// The value is applied every frame, so the turn speed stays at amplify times the initial
	/// speed; zero stops the cog.
	/// </summary>
	public override void AdjustValue(float x) {
		this.amplify = x;
	}
	
	// Update is called once per frame
	public void Update () {
		turner.TurnSpeed = this.amplify * turner.InitialSpeed;
	}
}

using UnityEngine;

/// <summary>
/// Shows the girl's and the demon's models by the demon's size, which PlayerMorph sends; the demon's
/// model is scaled by it.
/// </summary>
public class AnimationGirl : MonoBehaviour {
	
	public GameObject girlContainer;
	public GameObject demonContainer;
	public string bossClip = "Boss";
	
	public void PlayBoss() {
		girlContainer.animation.CrossFade(bossClip);
	}
	
	void OnDemonSizeChanged(float size) {
		demonContainer.transform.localScale = Vector3.one * size;
	}
	
	void OnDemonSizeIsOne(bool isOne) {
		Show(girlContainer, !isOne);
	}
	
	void OnDemonSizeIsZero(bool isZero) {
		Show(demonContainer, !isZero);
	}
	
	static void Show(GameObject model, bool visible) {
		foreach (var r in model.GetComponentsInChildren<Renderer>())
			r.enabled = visible;
	}
}

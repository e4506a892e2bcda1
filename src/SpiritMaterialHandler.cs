/*
 * Appends its own copy of the camera's PlaneWeave detective material, starting black, to each
 * skinned renderer under girlContainer. Every frame it sets each copy's color to half the weave
 * color times WeaveFactor.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationGirl))]
public class SpiritMaterialHandler : MonoBehaviour {

	private PlaneWeave weaver;
	private Material[] detectiveMaterials;

	// Use this for initialization
	void Start () {
		weaver = Camera.main.GetComponent<PlaneWeave>();
		var renderers = GetComponent<AnimationGirl>().girlContainer.GetComponentsInChildren<SkinnedMeshRenderer>();
		detectiveMaterials = new Material[renderers.Length];

		for (int i=0; i<renderers.Length; i++) {

			// Instantiate detective material
			var r = renderers[i];
			// The existing materials are kept, and the new one goes into the extra last slot.
			var oldCount = r.materials.Length;
			var newMaterials = new Material[oldCount+1];

			for (int j=0; j<oldCount; j++)
				newMaterials[j] = r.materials[j];

			// Each renderer gets its own copy, stored in detectiveMaterials at the renderer's
			// index for Update.
			var m = (Material)Instantiate(weaver.detectiveModeMaterial);
			newMaterials[oldCount] = m;
			detectiveMaterials[i] = m;
			newMaterials[oldCount].color = Color.black;
			r.materials = newMaterials;
		}
	}
	
	// Update is called once per frame
	void Update () {
		for (int i=0; i<detectiveMaterials.Length; i++)
			detectiveMaterials[i].color = weaver.color * weaver.WeaveFactor * 0.5f;
	}
}

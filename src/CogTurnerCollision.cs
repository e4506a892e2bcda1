/*
 * Runs once at scene start to stop cogs from colliding with static scenery. Start registers every
 * collider not tagged Player with Hub. The first Update then ignores collisions between each
 * CogTurner's collider and every static or kinematic registered collider, recording each pair in
 * ignoredCollider so CogTurner.Break can undo it. It then destroys itself.
 */
using UnityEngine;

public class CogTurnerCollision : MonoBehaviour {

	// Use this for initialization
	void Start () {
		foreach( Collider c in FindObjectsOfType( typeof( Collider )) ){
			if( c.gameObject.tag != "Player" )
				Hub.Register( c );
		}
	}
	
	// Update is called once per frame
	public void Update () {
		foreach( var ct  in Hub.GetAll<CogTurner>() ){			
			var col = ct.collider;
			
			var meshCol = col as  MeshCollider;
			// Mesh colliders that have no mesh are skipped, both here and for the other collider.
			if( meshCol != null && meshCol.sharedMesh == null )
				continue;
			
			if( col != null ){
				foreach(var p in Hub.GetAll<Collider>()){
					var rigidbody = p.rigidbody;
					
					var meshCol2 = p as  MeshCollider;
					if( meshCol2 != null && meshCol2.sharedMesh == null )
						continue;
					
					if( p != null && col != p){
						if( rigidbody == null || rigidbody.isKinematic ){
							ct.ignoredCollider.Add( p );
							Physics.IgnoreCollision(col, p, true);
						}
					}
				}
			}
		}
		
		Destroy( this );
	}
}

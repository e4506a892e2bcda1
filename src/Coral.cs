/*
 * Draws one coral growing on a surface and retracts it when its life runs out. BeginGrowing
 * notifies the owning CoralActivate and sets the size. Update shrinks the coral after its life
 * ends, and OnRenderObject draws the mesh by hand at the current scale. At zero size the coral
 * reports its removal and deactivates itself.
 */
using UnityEngine;

public class Coral : MonoBehaviour {
	
	public Vector3 animatedScale = Vector3.zero;
	
	Vector3 scale = Vector3.one;
	
	Vector3 maxScale;
	Coral parent;
	
	
	bool spread;
	
	Envolope fadeIn;
	
	Vector3 direction;
	
	float life;
	
	GameObject template;
	
	public CoralActivate coralActivate;
	
	public float Life {
		get { return life; }
		set { life = value; }
	}
	
	float maxSize;
	
	MeshRenderer myRenderer;
	Mesh mesh;
	
	// Use this for initialization
	void Start () {
		myRenderer = (MeshRenderer)renderer;
		// The normal renderer is hidden so the mesh is drawn only by OnRenderObject, which applies
		// the custom scale.
		renderer.enabled = false;
		mesh = GetComponent<MeshFilter>().mesh;
	}
	
	public void BeginGrowing(float maxSize ){
		if( coralActivate != null )
			coralActivate.CoralAdded( this );
		
		animation.Rewind();
		animation.Play();
		this.maxSize = maxSize;
		scale = animatedScale * maxSize;
		// Four units of life pass before the coral begins to shrink.
		life = 4;
	}
	
	void OnRenderObject () {
		Material mat = myRenderer.material;
		for( int i = 0; i < mat.passCount; ++i ){
			mat.SetPass( i );
			Graphics.DrawMeshNow( mesh, Matrix4x4.TRS( transform.position, transform.rotation, scale ) );
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		if( MathEx.CountDown( ref life ) ){
			// Shrinks at 3 units per second, so a maxSize of 1.5 reaches zero in half a second.
			maxSize = Mathf.Max( 0, maxSize - Time.deltaTime * 3 );
			
			if( maxSize == 0 ){
				if( coralActivate != null )
					coralActivate.CoralRemoved( this );
				gameObject.active = false;
			}
		}
		
		scale = animatedScale * maxSize;
	}
}

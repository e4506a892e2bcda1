using UnityEngine;

/// <summary>
/// The MainMenu State is the first that the player encounters
/// </summary>
public class MainMenu : MonoBehaviour {
	public enum State {Running, Finished};
	
	public Texture2D[] images;
	public float[] duration; 
	public float[] startZoom;
	public float[] endZoom;
	public Vector2[] location;
	public Vector2[] push;
	public float[] blendIn;
	public float[] blendOut;
	public float[] overlap;
	public Texture2D titleImage;
	private Texture2D currentImage;
	
	public int index;	// current image index
	public float timer;	// timer for current image
	
	private float zoom;	// current zoom and limits
	private float minZoom;
	private float maxZoom;
	
	private Vector2 p;	// p is push variable
	private Vector2 l;	// locaton
	private Vector2 pushMax;
	
	public float blend;	// blending
	
	public State state;
	
	public float dur = 6;
	
	private JukeBox jukeBox;
	// Use this for initialization
	void Fetch ()
	{
		// Every per-image array must have at least index + 1 entries; one shorter array throws
		// here.
		currentImage = images[index];
		dur = duration[index];
		minZoom 	= startZoom[index];
		maxZoom		= endZoom[index];
		l 			= location[index];
		pushMax		= push[index];
	}
	
	void Start ()
	{
		index 	= 0;
		timer 	= 0;
		
		state = State.Running;
		Fetch ();
		// Needs a JukeBox on the same GameObject; without one, the next line throws.
		this.jukeBox = GetComponent<JukeBox>();
		this.jukeBox.PlayClip("music_menu");
	}
	
	void Update ()
	{
		if (state == State.Finished)
			return;
		
		timer += Time.deltaTime;
		
		// The next image starts overlap seconds before this one ends; the last one runs to its end.
		if (index + 1 < images.Length) {
			if (timer >= dur - overlap[index]) {
				index++;
				timer = 0;
				Fetch();
			}
		}
		else if (timer >= dur) {
			state = State.Finished;
		}
		
		float t = timer / dur;
		zoom = Mathf.Lerp(minZoom, maxZoom, t);
		p = Vector2.Lerp(Vector2.zero, pushMax, t);
		// Fades in from black over blendIn and out over the last blendOut seconds.
		blend = Mathf.Min(Mathf.Clamp01(timer / blendIn[index]), Mathf.Clamp01((dur - timer) / blendOut[index]));
	}
	
	void OnGUI ()
	{
		GUI.depth = 10;
		
		// The background is drawn with GUI.color black, so it fills the screen black before the
		// zoomed image goes on top.
		Rect background = new Rect (0, 0, Screen.width, Screen.height);
		GUI.color = Color.black;
		GUI.DrawTexture(background, images[index]);
		
		// Blend tints the image toward black: 0 is fully black and 1 is full brightness.
		Color c = new Color(blend, blend, blend, 1);
		GUI.color = c;
		
		// Find screen ratios
		float ih = (float)currentImage.height/currentImage.width;
		
		float x = Screen.width;
		float y = x * 9.0f/16.0f;
		float ratio = y/x;
		
		// Height of the letterbox bar: the gap left when a full-width 16:9 strip is centred
		// vertically. For example, 1920x1200 gives (1200 - 1080)/2 = 60 pixels top and bottom.
		float startY = (Screen.height - Screen.width * 9.0f/16.0f)/2;
		
		// Size and location
		float sx = p.x + l.x;
		float sy = p.y + l.y;
		
		// Location and push are fractions of the 16:9 strip. The zoom term re-centres the enlarged
		// image; at zoom 1.2 it shifts left by 0.1 of the screen width.
		sx = sx * x + x*(1-zoom)*0.5f;
		sy = startY + sy * y + (y-x*zoom*ratio)*0.5f;
		
		float w = Screen.width*zoom;
		// Height follows the image's own aspect, so images that are not 16:9 overflow or underfill
		// the strip.
		float h = Screen.width*zoom * ih;
		
		Rect r = new Rect (Mathf.Round(sx), Mathf.Round(sy), Mathf.Round(w), Mathf.Round(h));
		
		GUI.DrawTexture(r, currentImage, ScaleMode.StretchToFill);
		
		GUI.color = Color.black;
		// The bars are drawn in black over the image so that zoomed or pushed content never shows
		// outside the 16:9 strip.
		Rect rect1 = new Rect(0, 0, Screen.width, startY);
		GUI.DrawTexture(rect1, currentImage);
		
		Rect rect2 = new Rect(0, Screen.height - startY, Screen.width, startY);
		GUI.DrawTexture(rect2, currentImage);
		
		int w2 = 300;
		int h2 = 100;
		Rect center = new Rect ((Screen.width - w2)/2, (Screen.height - h2)/2, w2, h2); 
		GUI.BeginGroup (center);
		
		GUI.EndGroup ();
		
	}
}

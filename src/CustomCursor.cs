using UnityEngine;

/// <summary>
/// Draws the menu's cursor texture at the mouse while IsOn.
/// </summary>
public class CustomCursor : MonoBehaviour {
	
	public Texture2D cursor;
	public bool IsOn = true;
	
	void OnGUI () {
		if (!IsOn)
			return;
		
		// GUI y runs down from the top, the mouse's up from the bottom.
		GUI.depth = -100;
		Rect r = new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, cursor.width, cursor.height);
		GUI.DrawTexture(r, cursor);
	}
}

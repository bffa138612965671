/*
 * Draws a centered panel holding three bold buttons, laid out in a 384x512 reference space and
 * scaled uniformly by screen height. initGUI computes the scale and aspect ratio on Awake and
 * whenever inspector values change, and OnGUI reads them on every GUI pass. OnGUI saves and
 * restores the GUI matrix and background color around its drawing.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class GameGUI : MonoBehaviour {

	private const float DefResolutionX = 384;
	private const float DefResolutionY = 512;

	public Vector2 GuiSize;
	public float GuiButtonSize;
	public int FontSize;
	public Color GuiColor1;
	private Color lastGuiColor1;
	public Color GuiColor2;

	private float guiRatioX;
	private float guiRatioY;
	private float guiAspectRatio;

	private float sWidth;
	private float sHeight;

	private Vector3 guiScale;

	private Texture2D GuiNullTexture;
	private Texture2D GuiColorTexture;

	private void OnGUI(){
		Color oldColor = GUI.backgroundColor;

		Matrix4x4 oldMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, guiScale);

		GUI.backgroundColor = GuiColor1;

		GUIStyle style = new GUIStyle(GUI.skin.button);

		Vector2 size = GuiSize;
		// 192 and 256 are half the reference width and height, so the panel is centered in
		// reference space.
		Rect position = new Rect (192 - size.x / 2, 256 - size.y / 2, size.x, size.y);

		// On landscape screens the uniform Y scale leaves horizontal space, so x is shifted by half
		// of it to stay centered.
		if (sWidth >= sHeight) {
			// Example: on a 768x512 screen guiRatioX is 2, guiRatioY is 1 and the aspect is 2, so
			// x moves 192 units right.
			position.x += 192 * (guiAspectRatio - 1);
		}

		GUI.Box (position, string.Empty, style);

		position.width = size.x * 0.8f;
		position.height = GuiButtonSize;
		// The buttons are inset by 10% of the panel on each side, leaving them 80% of its width.
		position.x += size.x * 0.1f;
		position.y += size.y * 0.1f;

		GUI.backgroundColor = GuiColor2;


		style = new GUIStyle (GUI.skin.button);
		style.fontSize = FontSize;
		style.fontStyle = FontStyle.Bold;

		GUI.Button (position, "2048",style);
		// Each later button sits below the previous one, separated by a gap of 10% of the panel
		// height.
		position.y += position.height + size.y * 0.1f;
		GUI.Button (position, "16384",style);
		position.y += position.height + size.y * 0.1f;
		GUI.Button (position, "65536",style);

		GUI.matrix = oldMatrix;
		GUI.backgroundColor = oldColor;
	}

	private void Awake(){
		initGUI();
	}

	private void OnValidate(){
		initGUI();
	}

	private void initGUI(){
		//Screen Size
		sWidth = Screen.width;
		sHeight = Screen.height;

		guiRatioX = sWidth / DefResolutionX;
		guiRatioY = sHeight / DefResolutionY;

		guiAspectRatio = guiRatioX / guiRatioY;

		// Both axes use the Y ratio, so the layout keeps its proportions and wider screens rely on
		// the shift in OnGUI.
		guiScale = new Vector3 (guiRatioY, guiRatioY, 1.0f);

		// The texture is made once and redrawn, since OnValidate calls this again in edit mode.
		if (GuiNullTexture == null) {
			GuiNullTexture = new Texture2D (19, 19);
		}
		for (int h = 0; h < GuiNullTexture.height; h++) {
			for (int w = 0; w < GuiNullTexture.width; w++) {
				// This test makes the interior transparent and leaves a one-pixel black border.
				if (h > 0 && w > 0 && h < GuiNullTexture.height - 1 && w < GuiNullTexture.width - 1) {
					GuiNullTexture.SetPixel (w, h, Color.clear);
				} else {
					GuiNullTexture.SetPixel (w, h, Color.black);
				}
			}
		}
		GuiNullTexture.Apply ();
	}

	/// <summary>
	/// Fills every pixel with one color and replaces GuiColorTexture with a new texture on each
	/// call.
	/// </summary>
	private void MakeTex (int width, int height, Color col)
	{
		Color[] pix = new Color[width * height];
		for (int i = 0; i < pix.Length; i++) {
			pix [i] = col;
		}
		GuiColorTexture = new Texture2D (width, height);
		GuiColorTexture.SetPixels (pix);
		GuiColorTexture.Apply ();
	}
}

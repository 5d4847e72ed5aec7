/*
 * Draws the sixteen cloth colors into a generated texture as a 4 by 4 grid of solid blocks and
 * shows it on this object's RawImage. While the pointer is held, each frame maps the pointer to a
 * grid cell and reports that cell's color index to the character content. Awake and Update index
 * the palette in the same reversed order and must stay in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClothColorPicker : MonoBehaviour
{
	public Texture2D tex;

	private bool pressed;

	public Content_Character content_characters;

	private int size = 16 * ClothColorPicker.scale;

	private int count = 4;

	private int dsize;

	private static int scale = 1;

	public ClothColorPicker()
	{
	}

	public void OnTap()
	{
		this.pressed = true;
	}

	public void OnUntap()
	{
		this.pressed = false;
	}

	private void Awake()
	{
		// With 16 pixels and 4 cells per side, each cell is 4 pixels wide.
		this.dsize = this.size / this.count;
		this.tex = new Texture2D(this.size, this.size);
		this.tex.filterMode = FilterMode.Point;
		this.tex.wrapMode = TextureWrapMode.Clamp;
		this.tex.anisoLevel = 0;
		this.tex.mipMapBias = 0f;
		for (int i = 0; i < this.size; i++)
		{
			for (int j = 0; j < this.size; j++)
			{
				int row = i / this.dsize;
				int column = j / this.dsize;
				int cell = row * this.count + column;
				this.tex.SetPixel(j, i, new Color(1.5f * (System_Main.clothColors[System_Main.clothColorNum - 1 - cell].r / 255f), 1.5f * (System_Main.clothColors[System_Main.clothColorNum - 1 - cell].g / 255f), 1.5f * (System_Main.clothColors[System_Main.clothColorNum - 1 - cell].b / 255f)));
			}
		}
		this.tex.Apply();
		base.gameObject.GetComponent<RawImage>().texture = this.tex;
	}

	public void Update()
	{
		if (!this.pressed)
		{
			return;
		}
		// The offset from the pivot is divided by world scale to get local units, then by rect
		// size to get a fraction; fracY is negated so it grows downward.
		Vector3 pointer = Input.mousePosition - base.transform.position;
		Vector3 scale = base.transform.lossyScale;
		pointer.x = pointer.x / scale.x;
		pointer.y = pointer.y / scale.y;
		float fracX = pointer.x / base.GetComponent<RectTransform>().rect.width;
		float fracY = pointer.y / base.GetComponent<RectTransform>().rect.height;
		fracY = -fracY;
		if (fracX < 0f || fracX > 1f)
		{
			this.pressed = false;
		}
		else if (fracY < 0f || fracY > 1f)
		{
			this.pressed = false;
		}
		else
		{
			float x = this.tex.width * fracX;
			float y = this.tex.height * fracY;
			int column = (int)(x / this.dsize);
			// Y is flipped back to match Awake's bottom-up rows: fracY 0.1 gives y 1.6 and row 3,
			// and with column 1, cell 13 maps to color index 2.
			int row = (int)((this.tex.height - y) / this.dsize);
			int cell = row * this.count + column;
			this.content_characters.OnCharacterColorPickerChangedColor(System_Main.clothColorNum - 1 - cell);
		}
	}
}

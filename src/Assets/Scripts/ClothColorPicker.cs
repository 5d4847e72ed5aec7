using UnityEngine;
using UnityEngine.UI;

public class ClothColorPicker : MonoBehaviour
{
	public Texture2D tex;

	private bool Allow;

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
		this.Allow = true;
	}

	public void OnUntap()
	{
		this.Allow = false;
	}

	private void Awake()
	{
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
				int num = i / this.dsize;
				int num1 = j / this.dsize;
				int sColorNum = num * this.count + num1;
				this.tex.SetPixel(j, i, new Color(1.5f * ((float)System_Main.clothColorId[System_Main.clothColorNum - 1 - sColorNum].r / 255f), 1.5f * ((float)System_Main.clothColorId[System_Main.clothColorNum - 1 - sColorNum].g / 255f), 1.5f * ((float)System_Main.clothColorId[System_Main.clothColorNum - 1 - sColorNum].b / 255f)));
			}
		}
		this.tex.Apply();
		base.gameObject.GetComponent<RawImage>().texture = this.tex;
	}

	public void Update()
	{
		if (!this.Allow)
		{
			return;
		}
		Vector3 vector3 = Input.mousePosition - base.transform.position;
		Vector3 vector31 = base.transform.lossyScale;
		float single = vector3.x;
		float single1 = vector3.y;
		vector3.x = single / vector31.x;
		vector3.y = single1 / vector31.y;
		float single2 = vector3.x;
		Rect rect = base.GetComponent<RectTransform>().rect;
		float single3 = single2 / rect.width;
		float single4 = vector3.y;
		Rect rect1 = base.GetComponent<RectTransform>().rect;
		float single5 = single4 / rect1.height;
		single5 = -single5;
		if (single3 < 0f || single3 > 1f)
		{
			this.Allow = false;
		}
		else if (single5 < 0f || single5 > 1f)
		{
			this.Allow = false;
		}
		else
		{
			float width = (float)(this.tex.width) * single3;
			float height = (float)(this.tex.height) * single5;
			float single6 = (float)(this.tex.height) - height;
			float single7 = single6 / (float)this.dsize;
			float single8 = width / (float)this.dsize;
			int num = (int)single8;
			int num1 = (int)single7;
			int sColorNum = num1 * this.count + num;
			this.content_characters.OnCharacterColorPickerChangedColor(System_Main.clothColorNum - 1 - sColorNum);
		}
	}
}

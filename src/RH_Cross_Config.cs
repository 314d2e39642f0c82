/*
 * Builds a pair of random-dot textures: red dots for the left UITexture and a blue copy offset
 * diagonally for the right one. It then merges them for the current signed offset, offect.
 * SetRandowTexture must run first: it stores the two UITextures, sizes the merge buffers and binds
 * the arrow keys. DrawTexture then makes fresh dots and merges them. Each arrow press moves offect
 * by one and calls DrawTexture again, so new random dots appear every time. The sign of offect
 * picks HebingPosition (above zero) or HebingNega (zero or below).
 */
using System;
using UnityEngine;

public class RH_Cross_Config : BaseConfig
{
	public void ReSize()
	{
		// This only copies TempSize. DrawTexture reads CrossSize the next time it runs.
		this.CrossSize = this.TempSize;
	}

	public void DrawTexture()
	{
		int width = this.CrossSize;
		int height = this.CrossSize;
		// The old textures are destroyed before new ones replace them, so each redraw does not
		// leave the previous pair allocated.
		if (this.tex2dred != null)
		{
			UnityEngine.Object.Destroy(this.tex2dred);
			UnityEngine.Object.Destroy(this.tex2dblue);
		}
		this.tex2dred = new Texture2D(width, height, TextureFormat.ARGB32, true);
		this.tex2dblue = new Texture2D(width, height, TextureFormat.ARGB32, true);
		this.colorred = new Color[width * height];
		this.colorblue = new Color[width * height];
		// About half the time dots may fill the whole square; otherwise they are limited to the
		// inscribed circle of radius width/2.
		bool fillSquare = UnityEngine.Random.Range(0, 2) == 1;
		for (int i = 0; i < height; i += 10)
		{
			for (int j = 0; j < width; j += 10)
			{
				// Candidate dot corners lie on a 10-pixel grid, and each passes the check below
				// with chance 1 in 3, since Range(0, 3) returns 0, 1 or 2.
				if (fillSquare || (int)Vector2.Distance(new Vector2(i, j), new Vector2(width / 2, width / 2)) < width / 2)
				{
					if (UnityEngine.Random.Range(0, 3) % 3 == 0)
					{
						this.CopyDotToTex(this.colorred, j, i, width, height);
					}
				}
			}
		}
		this.CreateBlueTex(this.colorred, this.colorblue, width, height);
		if (this.offect > 0)
		{
			this.HebingPosition();
		}
		else
		{
			this.HebingNega();
		}
	}

	public void SetRandowTexture(int size, UITexture tex1, UITexture tex2)
	{
		this.CrossSize = size;
		tex1.height = size;
		tex1.width = size;
		tex2.height = size;
		tex2.width = size;
		this.uitexureleft = tex1;
		this.uitextureright = tex2;
		this.offect = 1;
		OnKeyBoardToggle._instance.ClearDelege();
		OnKeyBoardToggle._instance.leftArrowDown = new OnKeyBoardToggle.KeyDownDelege(this.OnRH_Cross_LeftArrowDown);
		OnKeyBoardToggle._instance.rightArrowDown = new OnKeyBoardToggle.KeyDownDelege(this.OnRH_Cross_RightArrowDown);
		this.colorhered = new Color[size * size];
		this.colorheblue = new Color[size * size];
	}

	private void OnRH_Cross_LeftArrowDown()
	{
		this.offect--;
		this.DrawTexture();
	}

	private void OnRH_Cross_RightArrowDown()
	{
		this.offect++;
		this.DrawTexture();
	}

	public void CopyDotToTex(Color[] colorarry, int startx, int starty, int width, int height)
	{
		// A dot covers a dw-square block clipped to the image, and dw is width/30, so 10 pixels
		// when width is 300. Only pixels within dw/2 of the block centre become opaque red, and
		// pixels already visible are not touched.
		int dw = width / 30;
		int endx = (startx + dw >= width) ? width : (startx + dw);
		int endy = (starty + dw >= height) ? height : (starty + dw);
		float radius = dw / 2f;
		for (int i = starty; i < endy; i++)
		{
			for (int j = startx; j < endx; j++)
			{
				if (colorarry[i * width + j].a <= 0f)
				{
					Vector2 center = new Vector2(startx + dw / 2, starty + dw / 2);
					Vector2 others = new Vector2(j, i);
					float distanceToC = Vector2.Distance(others, center);
					float percent = (distanceToC <= radius) ? 1f : 0f;
					colorarry[i * width + j] = new Color(1f, 0f, 0f, colorarry[i * width + j].a + percent);
				}
			}
		}
	}

	public void CreateBlueTex(Color[] colorarry, Color[] colorarry2, int width, int height)
	{
		// Each red pixel is copied to blue two rows down and two columns right. Inside the central
		// circle of radius width/3 it is copied four more each way, six in all. With width 300
		// that circle has radius 100 around (150, 150).
		int heightstar = 2;
		int widthstar = 2;
		float center = height / 2f;
		for (int i = heightstar; i < height; i++)
		{
			for (int j = widthstar; j < width; j++)
			{
				float distance = Vector2.Distance(new Vector2(i, j), new Vector2(center, center));
				if (distance > width / 3)
				{
					if (colorarry[(i - heightstar) * width + (j - widthstar)].a > 0f)
					{
						colorarry2[i * width + j] = new Color(0f, 128f / 255f, 1f, 1f);
					}
				}
				else if ((i - heightstar - 4) * width + (j - widthstar - 4) >= 0 && colorarry[(i - heightstar - 4) * width + (j - widthstar - 4)].a > 0f)
				{
					colorarry2[i * width + j] = new Color(0f, 128f / 255f, 1f, 1f);
				}
			}
		}
	}

	/// <summary>
	/// For offect zero or below, shift is |offect| and the textures are compared 2*shift columns
	/// apart. For example, offect -3 compares blue column j with red column j-6.
	/// </summary>
	public void HebingNega()
	{
		if (this.uitexureleft == null || this.uitextureright == null)
		{
			return;
		}
		int crossSize = this.CrossSize;
		// The left image moves to -offect and the right to +offect, so their on-screen gap matches
		// the 2*offect shift compared below.
		this.uitexureleft.transform.localPosition = new Vector3(-(float)this.offect, 0f, 0f);
		this.uitextureright.transform.localPosition = new Vector3(this.offect, 0f, 0f);
		int shift = Mathf.Abs(this.offect);
		for (int i = 0; i < crossSize; i++)
		{
			for (int j = 0; j < crossSize; j++)
			{
				int index = i * crossSize + j;
				this.colorhered[index] = new Color(0f, 0f, 0f, 0f);
				this.colorheblue[index] = new Color(0f, 0f, 0f, 0f);
				// A blue pixel whose red partner 2*shift columns to the left is also lit turns
				// black; other lit blue pixels keep their colour. The j check keeps index -
				// 2*shift within the same row.
				if (j >= shift * 2 && this.colorblue[index].b > 0f && this.colorblue[index].a > 0f && this.colorred[index - shift * 2].r > 0f && this.colorred[index - shift * 2].a > 0f)
				{
					this.colorheblue[index] = Color.black;
				}
				else if (this.colorblue[index].b > 0f && this.colorblue[index].a > 0f)
				{
					this.colorheblue[index] = this.colorblue[index];
				}
				// A lit red pixel is kept only when its blue partner 2*shift columns to the right
				// is unlit or off the row edge. The left-to-right || evaluation means that partner
				// is never read past the row end.
				if (j >= this.uitexureleft.width - shift * 2 || this.colorred[index].r <= 0f || this.colorred[index].a <= 0f || this.colorblue[index + shift * 2].b <= 0f || this.colorblue[index + shift * 2].a <= 0f)
				{
					if (this.colorred[index].r > 0f && this.colorred[index].a > 0f)
					{
						this.colorhered[index] = this.colorred[index];
					}
				}
			}
		}
		// The merged buffers are uploaded and assigned as the visible textures. Apply is needed
		// before the GPU copy changes.
		this.tex2dred.SetPixels(this.colorhered);
		this.tex2dred.Apply();
		this.uitexureleft.mainTexture = this.tex2dred;
		this.tex2dblue.SetPixels(this.colorheblue);
		this.tex2dblue.Apply();
		this.uitextureright.mainTexture = this.tex2dblue;
	}

	/// <summary>
	/// For offect above zero, a red pixel with a lit blue pixel 2*offect columns to its left turns
	/// both of them black. Unmatched lit pixels keep their own colour.
	/// </summary>
	public void HebingPosition()
	{
		if (this.uitexureleft == null || this.uitextureright == null)
		{
			return;
		}
		int crossSize = this.CrossSize;
		this.uitexureleft.transform.localPosition = new Vector3(-(float)this.offect, 0f, 0f);
		this.uitextureright.transform.localPosition = new Vector3(this.offect, 0f, 0f);
		for (int i = 0; i < crossSize; i++)
		{
			for (int j = 0; j < crossSize; j++)
			{
				int index = i * crossSize + j;
				this.colorhered[index] = new Color(0f, 0f, 0f, 0f);
				this.colorheblue[index] = new Color(0f, 0f, 0f, 0f);
				// The j check keeps index - 2*offect from reaching into the previous row or below
				// zero.
				if (j >= this.offect * 2 && this.colorred[index].r > 0f && this.colorred[index].a > 0f && this.colorblue[index - this.offect * 2].b > 0f && this.colorblue[index - this.offect * 2].a > 0f)
				{
					this.colorhered[index] = Color.black;
					this.colorheblue[index - this.offect * 2] = Color.black;
				}
				else if (this.colorred[index].r > 0f && this.colorred[index].a > 0f)
				{
					this.colorhered[index] = this.colorred[index];
				}
				if (j < this.uitexureleft.width - this.offect * 2 && this.colorblue[index].r > 0f && this.colorblue[index].a > 0f && this.colorred[index + this.offect * 2].b > 0f && this.colorred[index + this.offect * 2].a > 0f)
				{
					this.colorheblue[index - this.offect * 2] = Color.black;
				}
				else if (this.colorblue[index].b > 0f && this.colorblue[index].a > 0f)
				{
					this.colorheblue[index] = this.colorblue[index];
				}
			}
		}
		this.tex2dred.SetPixels(this.colorhered);
		this.tex2dred.Apply();
		this.uitexureleft.mainTexture = this.tex2dred;
		this.tex2dblue.SetPixels(this.colorheblue);
		this.tex2dblue.Apply();
		this.uitextureright.mainTexture = this.tex2dblue;
	}

	private Texture2D tex2dred;

	private Texture2D tex2dblue;

	private Color[] colorred;

	private Color[] colorblue;

	/// <summary>
	/// These merged output buffers are allocated in SetRandowTexture at size*size. DrawTexture only
	/// refills them.
	/// </summary>
	private Color[] colorhered;

	private Color[] colorheblue;

	private UITexture uitexureleft;

	private UITexture uitextureright;

	/// <summary>
	/// This is the signed horizontal offset in pixels. Its sign selects the merge method, and arrow
	/// keys step it by one.
	/// </summary>
	public int offect = 1;

	public int CrossSize = 300;

	public int TempSize = 300;
}

/*
 * Merges a pair of stored 512-pixel images, loaded by GraphIndex, into left and right UITextures
 * at a signed offset offect. Arrow keys step the offset, and a timer can sweep it back and forth.
 * SetRandowTexture must run first: it stores the UITextures, allocates the merge buffers, binds
 * the keys and connects the timer. DrawTexture then loads the images and merges them. Hebing sends
 * offect above zero to HebingPosition and all other values to HebingNega.
 */
using System;
using UnityEngine;

public class RH_Graph_Config : BaseConfig
{
	public void SetRandowTexture(int size, UITexture tex1, UITexture tex2)
	{
		this.CrossSize = size;
		this.TempSize = size;
		tex1.height = size;
		tex1.width = size;
		tex2.height = size;
		tex2.width = size;
		this.uitexureleft = tex1;
		this.uitextureright = tex2;
		// The offset starts at zero, so the first merge goes through HebingNega with no shift.
		this.offect = 0;
		OnKeyBoardToggle._instance.ClearDelege();
		OnKeyBoardToggle._instance.leftArrowDown = new OnKeyBoardToggle.KeyDownDelege(this.OnRH_Cross_LeftArrowDown);
		OnKeyBoardToggle._instance.rightArrowDown = new OnKeyBoardToggle.KeyDownDelege(this.OnRH_Cross_RightArrowDown);
		// Each success callback advances movetime. When movetime fires, MoveOffect steps the
		// offset.
		OnKeyBoardToggle._instance.SetSuccessDelehe(new OnKeyBoardToggle.SuccessDelege(this.TimeUpdate));
		this.movetime.SetTimeOverEvent(new Timer.EventHandler(this.MoveOffect));
		this.colorhered = new Color[TexSize * TexSize];
		this.colorheblue = new Color[TexSize * TexSize];
	}

	private void OnRH_Cross_LeftArrowDown()
	{
		this.offect--;
		this.Hebing();
	}

	private void OnRH_Cross_RightArrowDown()
	{
		this.offect++;
		this.Hebing();
	}

	private void Hebing()
	{
		if (this.offect > 0)
		{
			this.HebingPosition();
		}
		else
		{
			this.HebingNega();
		}
	}

	public void DrawTexture()
	{
		if (this.tex2dred != null)
		{
			UnityEngine.Object.Destroy(this.tex2dred);
			UnityEngine.Object.Destroy(this.tex2dblue);
		}
		this.tex2dred = new Texture2D(TexSize, TexSize, TextureFormat.ARGB32, true);
		this.tex2dblue = new Texture2D(TexSize, TexSize, TextureFormat.ARGB32, true);
		// These fresh arrays are replaced by GetPixels just below. The merge loops index the
		// results as 512 by 512, so each loaded image needs at least that many pixels.
		this.colorred = new Color[TexSize * TexSize];
		this.colorblue = new Color[TexSize * TexSize];
		// Resource names count from 1, so GraphIndex 0 loads "texture/RH_Graph/left/1" and the
		// matching right image.
		Texture2D leftTexture = Resources.Load("texture/RH_Graph/left/" + (this.GraphIndex + 1)) as Texture2D;
		Texture2D rightTexture = Resources.Load("texture/RH_Graph/right/" + (this.GraphIndex + 1)) as Texture2D;
		this.colorred = leftTexture.GetPixels();
		this.colorblue = rightTexture.GetPixels();
		this.Hebing();
	}

	private void TimeUpdate()
	{
		this.movetime.Update(true);
	}

	public void StartAutoUpdate()
	{
		this.movetime.Start();
	}

	public void StopAutoUpdate()
	{
		this.movetime.Stop();
	}

	private void MoveOffect()
	{
		// The offset bounces between plus and minus (Screen.width/2 - width/2). With a 1920 screen
		// and width 512 the bound is 704. The test is strict, so offect reaches 705 before
		// offectfac flips to -1.
		if (this.offect < -(Screen.width / 2 - this.uitexureleft.width / 2))
		{
			this.offectfac = 1;
		}
		if (this.offect > Screen.width / 2 - this.uitexureleft.width / 2)
		{
			this.offectfac = -1;
		}
		this.offect += this.offectfac;
		this.Hebing();
	}

	public void HebingPosition()
	{
		if (this.uitexureleft == null || this.uitextureright == null)
		{
			return;
		}
		int height = TexSize;
		this.uitexureleft.transform.localPosition = new Vector3(-(float)this.offect, 0f, 0f);
		this.uitextureright.transform.localPosition = new Vector3(this.offect, 0f, 0f);
		// The screen offset is converted to texture pixels by TexSize/CrossSize. For example,
		// CrossSize 256 and offect 3 give shift 6, so pixels 12 columns apart are compared.
		int shift = Mathf.RoundToInt(this.offect * (TexSize / (float)this.CrossSize));
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < height; j++)
			{
				int index = i * height + j;
				this.colorhered[index] = new Color(0f, 0f, 0f, 0f);
				this.colorheblue[index] = new Color(0f, 0f, 0f, 0f);
				// A lit red pixel whose blue partner 2*shift columns to the left is lit turns both
				// black; otherwise lit red keeps its colour. The j check keeps the lookup inside
				// the row.
				if (j >= shift * 2 && this.colorred[index].r > 0f && this.colorred[index].a > 0f && this.colorblue[index - shift * 2].b > 0f && this.colorblue[index - shift * 2].a > 0f)
				{
					this.colorhered[index] = Color.black;
					this.colorheblue[index - shift * 2] = Color.black;
				}
				else if (this.colorred[index].r > 0f && this.colorred[index].a > 0f)
				{
					this.colorhered[index] = this.colorred[index];
				}
				if (j < this.uitexureleft.width - shift * 2 && this.colorblue[index].r > 0f && this.colorblue[index].a > 0f && this.colorred[index + shift * 2].b > 0f && this.colorred[index + shift * 2].a > 0f)
				{
					this.colorheblue[index - shift * 2] = Color.black;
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

	public void HebingNega()
	{
		if (this.uitexureleft == null || this.uitextureright == null)
		{
			return;
		}
		int height = TexSize;
		this.uitexureleft.transform.localPosition = new Vector3(-(float)this.offect, 0f, 0f);
		this.uitextureright.transform.localPosition = new Vector3(this.offect, 0f, 0f);
		// This uses the absolute offset, so a negative offect compares blue column j with red
		// column j - 2*shift. Offset zero compares pixels in the same column.
		int shift = Mathf.RoundToInt(Mathf.Abs(this.offect) * (TexSize / (float)this.CrossSize));
		for (int i = 0; i < height; i++)
		{
			for (int j = 0; j < height; j++)
			{
				int index = i * height + j;
				this.colorhered[index] = new Color(0f, 0f, 0f, 0f);
				this.colorheblue[index] = new Color(0f, 0f, 0f, 0f);
				if (j >= shift * 2 && this.colorblue[index].b > 0f && this.colorblue[index].a > 0f && this.colorred[index - shift * 2].r > 0f && this.colorred[index - shift * 2].a > 0f)
				{
					this.colorheblue[index] = Color.black;
				}
				else if (this.colorblue[index].b > 0f && this.colorblue[index].a > 0f)
				{
					this.colorheblue[index] = this.colorblue[index];
				}
				// A lit red pixel is kept unless its blue partner 2*shift columns right is lit.
				// The first test stops at the row end before that partner is read.
				if (j >= height - shift * 2 || this.colorred[index].r <= 0f || this.colorred[index].a <= 0f || this.colorblue[index + shift * 2].b <= 0f || this.colorblue[index + shift * 2].a <= 0f)
				{
					if (this.colorred[index].r > 0f && this.colorred[index].a > 0f)
					{
						this.colorhered[index] = this.colorred[index];
					}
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

	private Color[] colorhered;

	private Color[] colorheblue;

	private UITexture uitexureleft;

	private UITexture uitextureright;

	public int offect = 1;

	public int CrossSize = 300;

	public int TempSize = 300;

	public int GraphIndex;

	/// <summary>
	/// This is the fixed side length of the loaded images and merge buffers, independent of the
	/// displayed CrossSize.
	/// </summary>
	private const int TexSize = 512;

	private Timer movetime = new Timer(0.5f);

	/// <summary>
	/// This is the step direction used by MoveOffect, either +1 or -1.
	/// </summary>
	private int offectfac = 1;
}

/*
 * Builds a 1024-square pattern of red dots, each with a cyan dot beside it, at random points where
 * the picture frame is transparent. The pattern is split into four quarter textures on four UI
 * textures set out 2×2 around the centre. Init must provide the widgets first, and each new
 * picture destroys the previous quarters.
 */
using System;
using UnityEngine;

//////////////////////////////////////////////////////////////
// 案例所用配置文件
// 可供游戏内和编辑器内使用
//////////////////////////////////////////////////////////////

public class LT_PingTuConfig : BaseConfig
{
	/// <summary>
	/// Quarters are stored in a four-slot array, so at most four widgets are supported.
	/// </summary>
	public UITexture[] _UITexArry;
	 
	private Color[] _MainColor;
	private Texture2D[] _PieceTexArry;	//上一题新建的四块贴图
	private int _PictureIndex;
	private int width = 1024;
	private int height = 1024;
	public override void Clear(){

		_UITexArry = new UITexture[1];
	}

	public void Init(UITexture[] texarry)
	{
		_UITexArry = texarry;
	}

	public void SetRandowTexture(int pindex)
	{
		_PictureIndex = pindex;
		Texture2D[] tetarry = new Texture2D[4];
		//换新的之前销毁上一题的四块贴图
		if (_PieceTexArry != null) {
			for (int i = 0; i < _PieceTexArry.Length; i++) {
				if (_PieceTexArry [i] != null)
					UnityEngine.Object.Destroy (_PieceTexArry [i]);
			}
		}
		_PieceTexArry = tetarry;
		_MainColor = new Color[width * height ];
		Texture2D tex2dcenter = Resources.Load ("texture/LT_PingTu/frame/"+_PictureIndex) as Texture2D;

		Color[] srcColorBuffer = tex2dcenter.GetPixels ();
		for (int i = 0; i < height; i+=10) {
			for (int j = 0; j < width; j+=10) {
				// About one in three grid points (10-pixel step) get a dot. The frame is sampled
				// at half coordinates with a 512 row stride, so it is expected to be 512 wide.
				if(UnityEngine.Random.Range(0,3)%3==0
					&& srcColorBuffer[i/2 * width /2+ j/2].a <= 0.1f)
				{
					CopyDotToTex (_MainColor,j, i, width, height, Color.red);
					// The cyan dot sits 6 pixels down-left and skips pixels the red dot already
					// covers. Dots at row or column 0 get no cyan, since negative starts are
					// skipped.
					CopyDotToTex (_MainColor,j - 6, i - 6, width, height, new Color(0,1,1));
				}
			}
		}

		//从左到右 从下到上
		int[] CXarry = new int[]{-1,1};
		for (int i = 0; i < _UITexArry.Length; i++) {
			// i=0 is bottom-left, 1 top-left, 2 bottom-right and 3 top-right; a 1920-wide screen
			// gives 400-unit pieces.
			int xindex = i / 2;
			int yindex = i % 2;
			_UITexArry [i].width = Mathf.RoundToInt(800f * Screen.width / 1920f)/2;
			_UITexArry [i].height = Mathf.RoundToInt(800f * Screen.width / 1920f)/2;



			_UITexArry [i].transform.localPosition = new Vector3 (_UITexArry [i].width/2 * CXarry [xindex],
				_UITexArry [i].height/2 * CXarry [yindex], 0);

			tetarry[i] = new Texture2D (width/2, height/2, TextureFormat.ARGB32, true);
			_UITexArry [i].mainTexture = tetarry[i];

			tetarry[i].SetPixels (SetPiexls (xindex * width / 2,  yindex * height /2,width/2, height/2, _MainColor));
			tetarry[i].Apply ();
		}

	}
	/// <summary>
	/// The source row stride is blockWidth*2, so the block must be half the source width.
	/// </summary>
	private Color[] SetPiexls (int x,int y, int blockWidth, int blockHeight,Color[] colorarry)
	{
		Color[] bufferarry = new Color[blockWidth * blockHeight];
		for (int i = y; i < y + blockHeight; i++) {
			for (int j = x; j < x + blockWidth; j++) {
				bufferarry [(i-y) * blockWidth + (j-x)] = colorarry[i * blockWidth*2 + j];
			}
		}
		return bufferarry;
	}

	/// <summary>
	/// Colours a pixel blue when the pixel two left and two below is opaque. Because it works in
	/// place in rising order, new blue pixels spread the colour further up-right.
	/// </summary>
	public void CreateBlueTex (Color[] colorarry, int width, int height)
	{
		int widthstar = 2;
		int heightstar = 2;
		for (int i = heightstar; i < height; i++) {
			for (int j = widthstar; j < width; j++) {
				if (colorarry [(i - heightstar) * width + (j - widthstar)].a > 0) {
					colorarry [i * width + j] = new Color (0f / 255f, 128f / 255f, 255f / 255f,1);
				}
			}
		}
	}

	/// <summary>
	/// Stamps a disc of diameter 10, clipped at the right and top edges. Only transparent pixels
	/// change; those within radius 5 get alpha 1, and the rest of the square keeps alpha 0.
	/// </summary>
	public void CopyDotToTex (Color[] colorarry, int startx, int starty, int width, int height, Color color)
	{
		int dw = 10;
		if (startx < 0 || starty < 0)
			return;
		int endx = startx + dw >= width ? width : startx + dw;
		int endy = starty + dw >= height ? height : starty + dw;

		for (int i = starty; i < endy; i++) {
			for (int j = startx; j < endx; j++) {
				if (colorarry [i * width + j].a > 0) {
					continue;
				}
				Vector2 center = new Vector2 (startx + dw / 2, starty + dw / 2);
				Vector2 others = new Vector2 (j, i);
				float distanceToC = Vector2.Distance (others, center);
				float percent = distanceToC > dw/2 ? 0f : 1f;
				colorarry [i * width + j] = new Color (color.r, color.g, color.b, colorarry [i * width + j].a + percent);
			}
		}
	}

}

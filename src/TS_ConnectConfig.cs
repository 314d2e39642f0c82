/// <summary>
/// Divides the canvas, less 100 units, into edgenum spacings each way, and makes sprites 20
/// narrower than the vertical spacing.
/// </summary>
public class TS_ConnectConfig : BaseConfig
{
	public void SetSpace(int edgenum, int CanvasWidth, int CanvasHeight)
	{
		this.EdgeNum = edgenum;
		this.Horizontal_Space = (CanvasWidth - 100) / edgenum;
		this.Vertical_Space = (CanvasHeight - 100) / edgenum;
		this.SpWidth = (int)this.Vertical_Space - 20;
	}

	public int SpWidth;

	public int EdgeNum = 4;
}

/*
 * Runs a sliding-tile puzzle on a square board of 3x3, 4x4 or 5x5 cells, chosen from a popup.
 * InitItem fills _info in solved order with 0 as the empty bottom-right cell, shuffles it through
 * Disturb by random legal slides, then creates one tile per non-zero cell. _directinfo marks the
 * tiles that touch the empty cell and the way each would slide. It is rebuilt after the shuffle
 * and after every move in ClickItem. Justify tests for the solved order after each move and leads
 * to OnSuccess, and both OnSuccess and OnPassTime offer a restart that reshuffles the board.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameHuaRongDaoConfig : BaseConfig
{
	public enum hrd_direct
	{
		none,
		up,
		down,
		right,
		left
	}
	private Transform _parent;
	private UIWidget _BgTex;
	private Transform Next;

	private GameSettingItem _gamesettingitem;
	private int lastlevel;
	private int _dimen = 3;
	/// <summary>
	/// Slide direction per cell, indexed [row, col]; cells not beside the empty one stay none.
	/// </summary>
	public hrd_direct[,] _directinfo=new hrd_direct[3,3];
	/// <summary>
	/// Tile number per cell, indexed [row, col], with 0 for the empty cell.
	/// </summary>
	public int[,] _info=new int[3,3];
	/// <summary>
	/// Flat indices (row * _dimen + col) of the cells beside the empty one, used only while
	/// shuffling.
	/// </summary>
	List<int> _canMoveList=new List<int>();
	private bool canTouch ;
	public void CreateTex(GameObject parent,GameSettingItem settingitem)
	{
		_parent = parent.transform;
		_gamesettingitem = settingitem;
		_BgTex = _parent.Find("bg").GetComponent<UIWidget>();
		NGUITools.DestroyChildren(_BgTex.transform);
		_parent.Find("Next").gameObject.SetActive(false);
		lastlevel = 0;
		InitItem();
	}

	public void OnPassTime()
	{
		canTouch = false;
		_parent.Find("Next").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text = "您已超时，按继续重新开始";
		_parent.Find("Next/Label").GetComponent<UILabel>().color = Color.white;
		UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = PassTimeReStart;
	}

	public void OnSuccess()
	{
		canTouch = false;
		_gamesettingitem.StopProgress();
		_parent.Find("Next").gameObject.SetActive(true);
		_parent.Find("Next/Label").GetComponent<UILabel>().text = "恭喜成功完成,按";
		_parent.Find("Next/Label").GetComponent<UILabel>().color = Color.white;
		UIEventListener.Get(_parent.Find("Next/btn").gameObject).onClick = PassTimeReStart;
	}
	public void CreateInnerCompont(UIRelativeGrid grid)
	{

		string label = "难度：";
		string[] arry = new string[] { "3x3",
			"4x4",
			"5x5",};

		GameObject item_obj = NGUITools.AddChild(grid.gameObject, PathologicalGames.PoolManager.Pools["MenuePool"].prefabs["Game_Popup_Item"].gameObject);
		item_obj.transform.transform.Find("Title").GetComponent<UILabel>().text = label;
		UIPopupList po = item_obj.transform.Find("Popup").GetComponent<UIPopupList>();
		po.items = new List<string>(arry);
		po.value = arry[0];
		po.SetOnChange(OnPopupChange);
		grid.repositionNow = true;
		grid.Reposition();

	}

	void OnPopupChange(int index)
	{
		// Popup entries 0, 1 and 2 give sizes 3, 4 and 5; re-selecting the current entry leaves
		// the board alone.
		if (lastlevel != index)
		{
			_dimen = index + 3;
			_parent.Find("Next").gameObject.SetActive(false);
			NGUITools.DestroyChildren(_BgTex.transform);
			InitItem();
			lastlevel = index;
		}
	}

	private void Restart()
	{
		_parent.Find("Next").gameObject.SetActive(false);
		NGUITools.DestroyChildren(_BgTex.transform);
		InitItem();
	}
	void PassTimeReStart(GameObject obj)
	{
		Restart();

	}

	void InitItem()
	{
		canTouch = true;
		_gamesettingitem.InitProgress();
		_info = new int[_dimen, _dimen];
		int width = _BgTex.width;
		int itemwid = width/_dimen;
		// Centre of the top-left cell: width 300 on a 3x3 board gives cells 100 wide and a start
		// of (-100, 100).
		Vector2 start = new Vector2(-width/2+itemwid/2,width/2-itemwid/2);
		//重置位置
		for (int i = 0; i < _dimen; i++)
		{
			// The last row stops one cell early, so the bottom-right cell keeps the default 0 as
			// the empty cell.
			int temp = i == _dimen - 1 ? (_dimen - 1) : _dimen;
			for (int j = 0; j < temp; j++)
			{
				_info[i,j] = i * _dimen + j+1;
			}
		}
		Disturb();
		DebugERWeiShuZU();
		for (int i = 0; i < _dimen; i++)
		{
			for (int j = 0; j < _dimen; j++)
			{
				if (_info[i,j] != 0)
				{
					Transform item = NGUITools.AddChild(_BgTex.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameHuaRongDaoItem"].gameObject).transform;
					// Rows also step by the width, so the board is laid out as a square.
					item.localPosition = new Vector3(start.x+j*itemwid,start.y-i*itemwid);
					item.GetComponent<UISprite>().width = itemwid - 5;
					UIEventListener.Get(item.gameObject).onClick = ClickItem;
					// The name holds the tile's flat cell index, which ClickItem reads and
					// rewrites after each move.
					item.name = (i*_dimen+j).ToString();
					item.GetComponentInChildren<UILabel>().text = _info[i, j].ToString();
				}
			}
		}
		//判定是否满足条件
		Debug.Log(Justify());
	}

	bool Justify()
	{

		// Each value must be the previous one plus 1, starting from 0, so a solved 3x3 board holds
		// 1 to 8 in its first eight cells with the empty cell last.
		int last = 0;
		for (int i = 0; i < _dimen; i++)
		{
			int temp = i == _dimen - 1 ? (_dimen - 1) : _dimen;
			for (int j = 0; j < temp; j++)
			{
				int dif =_info[i, j] - last;
				if (dif !=1)
				{
					return false;
				}
				last = _info[i, j];
			}
		}
		return true;
	}

	void Disturb()
	{
		int i = 0;
		Vector2 empty = new Vector2(_dimen-1,_dimen-1);
		// Makes _dimen * 40 random slides of the empty cell from the solved state (120 on 3x3), so
		// the result can always be solved.
		while (i++ <_dimen*40)
		{
			SetDirectList((int)empty.x, (int)empty.y);
			int randomOrder = _canMoveList[UnityEngine.Random.Range(0, _canMoveList.Count)];
			int row = randomOrder/_dimen;
			int col = randomOrder%_dimen;
			_info[(int)empty.y, (int)empty.x] = _info[row, col];
			// The empty position is stored as (x = column, y = row), while _info is indexed [row,
			// col].
			empty = new Vector2(col, row);
			_info[row, col] = 0;
			SetDirectList(col, row);
		}
		// Marks the tiles beside the empty cell where the shuffle ended.
		SetDirectInfo((int)empty.x,(int)empty.y);

	}

	void ClickItem(GameObject obj)
	{
		if (!canTouch)
			return;
		int ordernum = int.Parse(obj.name);
		int rowIndex = ordernum/_dimen;
		int colIndex = ordernum%_dimen;
		// Only tiles beside the empty cell have a direction, so any other click is ignored.
		if (_directinfo[rowIndex, colIndex] == hrd_direct.none)
			return;
		int tempx = colIndex;
		int tempy = rowIndex;

		int width = _BgTex.width;
		int itemwid = width/_dimen;
		Vector2 start = new Vector2(-width/2+itemwid/2,width/2-itemwid/2);
		//找到要交换的下标
		switch (_directinfo[rowIndex, colIndex])
		{
			case hrd_direct.down:
				tempy = tempy + 1;
				break;
			case hrd_direct.up:
				tempy = tempy - 1;
				break;
			case hrd_direct.left:
				tempx = tempx - 1;
				break;
			case hrd_direct.right:
				tempx = tempx + 1;
				break;

		}
		//交换位置
		_info[tempy , tempx] = _info[rowIndex, colIndex];
		_info[rowIndex,colIndex] = 0;
		//反应到实际移动，更改obj名字,设置下一个可以交换的信息
		TweenPosition.Begin(obj, 0.2f, new Vector3(start.x+tempx*itemwid,start.y-tempy*itemwid) );
		obj.name = (tempy*_dimen + tempx).ToString();
		// The clicked tile's old cell is now empty, so the directions are rebuilt around it.
		SetDirectInfo(colIndex, rowIndex);
		DebugERWeiShuZU();
		if (Justify())
		{
			OnSuccess();
		}
		
	}

	void DebugERWeiShuZU()
	{
	}

	void SetDirectInfo(int spacex, int spacey)
	{
		// A fresh array clears the old marks and matches the current _dimen. Each neighbour then
		// gets the direction that takes it into the empty cell.
		_directinfo=new hrd_direct[_dimen,_dimen];
		/// 1 2 3
		/// 4 5 6
		/// 7 8 9
		/// 再下方的更改为可以向上，再上面的更改为可以向下，左边可以右移，右边可以左移
		
		if (spacex + 1 < _dimen)
			_directinfo[spacey, spacex + 1] = hrd_direct.left;
		if (spacex - 1 >= 0)
			_directinfo[spacey, spacex - 1] = hrd_direct.right;
		if (spacey + 1 < _dimen)
			_directinfo[spacey + 1, spacex] = hrd_direct.up;
		if (spacey - 1 >= 0)
			_directinfo[spacey - 1, spacex] = hrd_direct.down;
	}
	void SetDirectList(int spacex,int spacey)
	{
		_canMoveList.Clear();
		if (spacex + 1 < _dimen)
			_canMoveList.Add(spacey * _dimen + (spacex + 1));
		if (spacex - 1 >= 0)
			_canMoveList.Add(spacey * _dimen + (spacex - 1));
		if (spacey + 1 < _dimen)
			_canMoveList.Add((spacey + 1) * _dimen + spacex);
		if (spacey - 1 >= 0)
			_canMoveList.Add((spacey - 1) * _dimen + spacex);
	}
	void Update()
	{
	}
}

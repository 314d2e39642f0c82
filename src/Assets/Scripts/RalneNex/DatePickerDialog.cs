/*
 * A modal birth-date picker. OnBuild reads the payload's starting date and draws a masked dialog
 * with year, month and day scroll columns plus OK and cancel buttons. OnConfirm passes the chosen
 * date as yyyy-MM-dd text to the payload's callback before closing. The three _pick fields are the
 * single selection state: each row click updates one of them, year and month clicks rebuild the
 * day column, and RefreshPick recolours all rows and the preview label to match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace RalneNex
{
	public class DatePickerDialog : CodePanel
	{
		/// <summary>
		/// initialDate is read as yyyy-MM-dd; onConfirm gets the chosen date in the same format.
		/// </summary>
		public class Payload
		{
			public string initialDate;
			public Action<string> onConfirm;
		}

		public static DatePickerDialog Open(CodePanel opener, Payload p)
		{
			return CodePanel.Open<DatePickerDialog>(opener, p);
		}

		private Transform _yearContent, _monthContent, _dayContent;
		private UIScrollView _yearScroll, _monthScroll, _dayScroll;
		private UILabel _pickPreview;
		private float _pickColW, _pickColH;
		/// <summary>
		/// First year in the year column, 80 years before today; a year row's index is its year
		/// minus this.
		/// </summary>
		private int _yearStart;
		private int _pickYear, _pickMonth, _pickDay;
		/// <summary>
		/// Row pitch in the columns; each row is drawn 6 units shorter, leaving a gap.
		/// </summary>
		private const float PickRowH = 54f;

		private class PickRow
		{
			public UITexture bg;
			public UILabel lab;
		}

		private readonly List<PickRow> _yearRows = new List<PickRow>();
		private readonly List<PickRow> _monthRows = new List<PickRow>();
		private readonly List<PickRow> _dayRows = new List<PickRow>();

		protected override void OnBuild()
		{
			Payload p = payload as Payload;
			string initial = p != null ? p.initialDate : string.Empty;

			DateTime today = DateTime.Today;
			_yearStart = today.Year - 80;
			// Defaults to ten years ago with today's month and day; a leap day landing in a
			// non-leap year is cut to the 28th by RebuildDayColumn.
			_pickYear = today.AddYears(-10).Year;
			_pickMonth = today.Month;
			_pickDay = today.Day;

			DateTime parsed;
			// An empty or unparsable initial date keeps the defaults.
			if (!string.IsNullOrEmpty(initial) &&
				DateTime.TryParseExact(initial, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
			{
				// The year is clamped first and the day against that clamped year, so a leap day
				// moved to a non-leap year becomes the 28th.
				_pickYear = Mathf.Clamp(parsed.Year, _yearStart, today.Year);
				_pickMonth = Mathf.Clamp(parsed.Month, 1, 12);
				_pickDay = Mathf.Clamp(parsed.Day, 1, DateTime.DaysInMonth(_pickYear, _pickMonth));
			}

			SceneManage sm = SceneManage.instance();
			// Moves the dialog under the SceneManage object with a unit local transform, unless it
			// is already there.
			if (sm != null && transform.parent != sm.transform)
			{
				transform.SetParent(sm.transform, false);
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				transform.localScale = Vector3.one;
			}

			// Places the dialog 200 depth levels above its opener so it draws over it.
			if (_panel != null && opener != null)
				_panel.depth = opener.depth + 200;
			_depth = _panel != null ? _panel.depth : _depth;
			int openerDepth = opener != null ? opener.depth : -1;
			string parentName = transform.parent != null ? transform.parent.name : "<root>";
			Debug.Log("[DatePickerDialog] openerDepth=" + openerDepth
				+ " dialogDepth=" + _depth
				+ " dialogAboveForm=" + (openerDepth >= 0 && _depth > openerDepth + 10)
				+ " parent=" + parentName
				+ " panelDepthAfterBuild=" + (_panel != null ? _panel.depth.ToString() : "null"));

			float dw = 980f, dh = 660f;
			// Centres the 980x660 box in the _w by _h area.
			float x0 = (_w - dw) * 0.5f, y0 = (_h - dh) * 0.5f;

			// 铺满 1920x1080 之外的扩边，避免遮罩只盖下半屏。
			UITexture mask = UIFactory.Img(_screen, "PickerMask", -1200f, -1200f, _w + 2400f, _h + 2400f, new Color(0, 0, 0, 1f), 1);
			if (mask != null)
				mask.mainTexture = Texture2D.whiteTexture;
			// 用基类 Mask 时必须保证 mainTexture 非空，否则阴影区域完全透明（表现为“没有阴影”）
			if (_screen != null)
			{
				Transform baseMask = _screen.Find("Mask");
				if (baseMask != null)
				{
					UITexture maskTex = baseMask.GetComponent<UITexture>();
					if (maskTex != null && maskTex.mainTexture == null)
						maskTex.mainTexture = Texture2D.whiteTexture;
				}
			}

			UITexture dlgBg = UIFactory.Img(_screen, "dlg", x0, y0, dw, dh, new Color(0.11f, 0.18f, 0.28f, 1f), 2);
			if (dlgBg != null)
				dlgBg.mainTexture = Texture2D.whiteTexture;
			Color bdrColor = new Color(0.55f, 1f, 0.75f, 0.6f);
			// Each border is 3 units thick and overlaps the box edge by one unit, sticking out by
			// two.
			UITexture bdrL = UIFactory.Img(_screen, "dlgBdrL", x0 - 2f, y0, 3f, dh, bdrColor, 3);
			UITexture bdrR = UIFactory.Img(_screen, "dlgBdrR", x0 + dw - 1f, y0, 3f, dh, bdrColor, 3);
			UITexture bdrT = UIFactory.Img(_screen, "dlgBdrT", x0, y0 - 2f, dw, 3f, bdrColor, 3);
			UITexture bdrB = UIFactory.Img(_screen, "dlgBdrB", x0, y0 + dh - 1f, dw, 3f, bdrColor, 3);
			if (bdrL != null)
				bdrL.mainTexture = Texture2D.whiteTexture;
			if (bdrR != null)
				bdrR.mainTexture = Texture2D.whiteTexture;
			if (bdrT != null)
				bdrT.mainTexture = Texture2D.whiteTexture;
			if (bdrB != null)
				bdrB.mainTexture = Texture2D.whiteTexture;
			UIFactory.Img(_screen, "dlgLine", x0, y0, dw, 2f, UIFactory.CardLine, 4);

			UIFactory.TextVC(_screen, "pTitle", x0 + 30f, y0, (int)dw - 60, 70, "选择出生日期", 32, UIFactory.TextWhite, NGUIText.Alignment.Left, 4);
			_pickPreview = UIFactory.TextVC(_screen, "pPreview", x0 + 30f, y0 + 74f, (int)dw - 60, 40, string.Empty, 26, new Color(0.55f, 1f, 0.75f, 1f), NGUIText.Alignment.Left, 4);

			// 固定三列宽度
			float margin = 24f, colGap = 16f;
			// With the 24 margins and two 16 gaps, each column is (980 - 48 - 32) / 3 = 300 wide.
			_pickColW = (dw - margin * 2f - colGap * 2f) / 3f;
			float py = y0 + 160f;
			// Leaves 160 above the columns for title and preview and 100 below for the buttons:
			// 660 - 260 = 400 high.
			_pickColH = dh - 160f - 100f;

			_yearContent = BuildPickColumn(_screen, "ycol", x0 + margin, py, "年", out _yearScroll);
			_monthContent = BuildPickColumn(_screen, "mcol", x0 + margin + _pickColW + colGap, py, "月", out _monthScroll);
			_dayContent = BuildPickColumn(_screen, "dcol", x0 + margin + (_pickColW + colGap) * 2f, py, "日", out _dayScroll);

			// The columns must exist before their rows are built, and RefreshPick needs all three
			// row lists filled.
			RebuildYearColumn();
			RebuildMonthColumn();
			RebuildDayColumn();

			float btnY = y0 + dh - 82f;
			UIFactory.Btn(_screen, "pOk", x0 + dw - 380f, btnY, 160f, 56f, "确定", UIFactory.BtnGreen, Color.white, 28, OnConfirm, 4);
			UIFactory.Btn(_screen, "pCancel", x0 + dw - 200f, btnY, 160f, 56f, "取消", UIFactory.BtnGray, Color.white, 28, OnCancel, 4);

			RefreshPick();
		}

		private void OnConfirm()
		{
			Payload p = payload as Payload;
			if (p != null && p.onConfirm != null)
				p.onConfirm(DateText(_pickYear, _pickMonth, _pickDay));
			Close();
		}

		private void OnCancel()
		{
			Close();
		}

		private static string DateText(int year, int month, int day)
		{
			return year.ToString("0000") + "-" + month.ToString("00") + "-" + day.ToString("00");
		}

		private Transform BuildPickColumn(Transform t, string name, float x, float y, string title, out UIScrollView sv)
		{
			UIFactory.TextVC(t, name + "Title", x, y - 42f, (int)_pickColW, 36, title, 26, UIFactory.TextDim, NGUIText.Alignment.Center, 3);
			UIFactory.Img(t, name + "Bg", x, y, _pickColW, _pickColH, new Color(1f, 1f, 1f, 0.05f), 3);
			Transform content;
			// The rows go into the scroll view's content transform, which is returned; the title
			// and background sit outside it.
			sv = UIFactory.Scroll(t, name, x, y, _pickColW, _pickColH, 4, out content);
			return content;
		}

		private void MakePickRow(Transform content, UIScrollView sv, string name, int index, string text, Action onClick, List<PickRow> rows)
		{
			float rowH = PickRowH - 6f;
			UITexture row = UIFactory.Img(content, name, 6f, index * PickRowH, _pickColW - 12f, rowH, new Color(1f, 1f, 1f, 0.05f), 5);
			NGUITools.AddWidgetCollider(row.gameObject);
			// The clicked object is ignored; each row's own closure knows its index.
			UIEventListener.Get(row.gameObject).onClick = delegate(GameObject obj) { onClick(); };

			// Lets a drag that starts on a row still scroll the column.
			UIDragScrollView drag = row.gameObject.AddComponent<UIDragScrollView>();
			drag.scrollView = sv;

			PickRow r = new PickRow();
			r.bg = row;
			r.lab = UIFactory.TextVC(row.transform, "Label", 0f, 0f, Mathf.RoundToInt(_pickColW - 12f), Mathf.RoundToInt(rowH), text, 26, UIFactory.TextDim, NGUIText.Alignment.Center, 6);
			rows.Add(r);
		}

		private void RebuildYearColumn()
		{
			_yearRows.Clear();
			if (_yearContent != null) NGUITools.DestroyChildren(_yearContent);
			int thisYear = DateTime.Today.Year;
			// Counts both ends, so 81 rows from 80 years ago up to this year.
			int count = thisYear - _yearStart + 1;
			for (int i = 0; i < count; i++)
			{
				// A copy per iteration, so each closure keeps its own index rather than the loop's
				// final value.
				int idx = i;
				MakePickRow(_yearContent, _yearScroll, "y" + i, i, (_yearStart + i) + " 年", delegate { OnPickYear(idx); }, _yearRows);
			}
			int sel = Mathf.Clamp(_pickYear, _yearStart, _yearStart + count - 1) - _yearStart;
			ScrollColumnTo(_yearContent, sel);
		}

		private void RebuildMonthColumn()
		{
			_monthRows.Clear();
			if (_monthContent != null) NGUITools.DestroyChildren(_monthContent);
			for (int i = 0; i < 12; i++)
			{
				int idx = i;
				MakePickRow(_monthContent, _monthScroll, "m" + i, i, (i + 1) + " 月", delegate { OnPickMonth(idx); }, _monthRows);
			}
			ScrollColumnTo(_monthContent, Mathf.Clamp(_pickMonth - 1, 0, 11));
		}

		private void RebuildDayColumn()
		{
			_dayRows.Clear();
			if (_dayContent != null) NGUITools.DestroyChildren(_dayContent);
			int count = DateTime.DaysInMonth(_pickYear, _pickMonth);
			// Shortens an out-of-range day; for example, the 31st becomes the 30th after a 30-day
			// month is picked.
			if (_pickDay > count) _pickDay = count;
			if (_pickDay < 1) _pickDay = 1;
			for (int i = 0; i < count; i++)
			{
				int idx = i;
				MakePickRow(_dayContent, _dayScroll, "d" + i, i, (i + 1) + " 日", delegate { OnPickDay(idx); }, _dayRows);
			}
			ScrollColumnTo(_dayContent, Mathf.Clamp(_pickDay - 1, 0, count - 1));
		}

		// 把选项的中心对准列的中心（content.y = idx*rowH - H/2）
		private void ScrollColumnTo(Transform content, int sel)
		{
			if (content == null) return;
			if (sel < 0) sel = 0;
			// Example: sel 5 gives 5 * 54 - 400 / 2 = 70.
			float targetY = sel * PickRowH - _pickColH * 0.5f;
			content.localPosition = new Vector3(0f, targetY, 0f);
		}

		private void OnPickYear(int idx)
		{
			_pickYear = _yearStart + idx;
			// Year and month changes rebuild only the day column, since month length depends on
			// both; this also scrolls it back to the selected day.
			RebuildDayColumn();
			RefreshPick();
		}

		private void OnPickMonth(int idx)
		{
			_pickMonth = idx + 1;
			RebuildDayColumn();
			RefreshPick();
		}

		private void OnPickDay(int idx)
		{
			_pickDay = idx + 1;
			// A day click changes no month length, so no column is rebuilt.
			RefreshPick();
		}

		private void RefreshPick()
		{
			// The indexes match how the rows were built; an index with no row leaves every row of
			// that column unhighlighted.
			PaintPick(_yearRows, _pickYear - _yearStart);
			PaintPick(_monthRows, _pickMonth - 1);
			PaintPick(_dayRows, _pickDay - 1);
			if (_pickPreview != null)
				_pickPreview.text = "已选：" + DateText(_pickYear, _pickMonth, _pickDay);
		}

		private static void PaintPick(List<PickRow> rows, int sel)
		{
			for (int i = 0; i < rows.Count; i++)
			{
				bool on = i == sel;
				if (rows[i].bg != null)
					rows[i].bg.color = on ? UIFactory.BtnGreen : new Color(1f, 1f, 1f, 0.05f);
				if (rows[i].lab != null)
					rows[i].lab.color = on ? UIFactory.TextWhite : UIFactory.TextDim;
			}
		}
	}
}

/*
 * Shows a directory browser as an overlay on a CodePanel and returns the chosen absolute path
 * through a callback. Show creates a sub panel on the host, and Build draws the dialog and enters
 * the start directory. Enter, OnUp and the row buttons all change _dir and call Reload. Reload
 * rebuilds the row list from the child directories of _dir, or from the logical drives when _dir
 * is empty. OnConfirm closes the overlay, which restores the host's content, and then passes the
 * current directory to the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RalneNex
{
    /// 简易文件夹选择器：作为 CodePanel 的子面板叠加显示（自身全屏遮罩）。
    public class FolderPickerPanel : MonoBehaviour
    {
        const float DlgW = 1120;
        const float DlgH = 780;
        const float RowH = 60;
        const float Pad = 26;

        CodePanel _host;
        Action<string> _onPicked;
        Transform _listContent;
        UIScrollView _scroll;
        UILabel _pathLabel;
        UILabel _tipLabel;
        /// <summary>
        /// Makes Close run only once.
        /// </summary>
        bool _closing;

        /// <summary>
        /// The directory being listed. The empty string means the list of drives.
        /// </summary>
        string _dir = string.Empty;

        /// 在 host 上叠加显示一个目录选择器；选中目录后通过 onPicked 回传绝对路径
        public static FolderPickerPanel Show(CodePanel host, string startDir, Action<string> onPicked)
        {
            // Returns null and shows nothing when host is null. The picker lives on the sub
            // panel's object, so destroying that object removes the whole overlay.
            if (host == null) return null;
            var sub = host.SubPanel("FolderPicker", 12);
            var picker = sub.gameObject.AddComponent<FolderPickerPanel>();
            picker._host = host;
            picker._onPicked = onPicked;
            picker.Build(sub.transform, startDir);
            return picker;
        }

        void Build(Transform t, string startDir)
        {
            var w = _host.W; var h = _host.H;
            _host.SubMask(t, new Color(0.02f, 0.04f, 0.08f, 0.985f), 1);
            // The host's content stays hidden while the picker is up. Close restores it with
            // ShowContent.
            _host.HideContent(t.gameObject);

            // Centres the 1120x780 dialog in the host area, rounded to whole units.
            var dx = Mathf.Round((w - DlgW) * 0.5f);
            var dy = Mathf.Round((h - DlgH) * 0.5f);

            UIFactory.Img(t, "dlg", dx, dy, DlgW, DlgH, new Color(0.07f, 0.12f, 0.20f, 1f), 2);
            UIFactory.Img(t, "dlgLine", dx, dy, DlgW, 2, UIFactory.CardLine, 3);

            UIFactory.TextVC(t, "title", dx + Pad, dy + 8, (int)(DlgW - Pad * 2), 54, "选择报告图片的保存位置", 30,
                UIFactory.TextWhite, NGUIText.Alignment.Left, 3);

            UIFactory.Img(t, "pathBg", dx + Pad, dy + 66, DlgW - Pad * 2, 48, new Color(0, 0, 0, 0.35f), 3);
            _pathLabel = UIFactory.TextVC(t, "path", dx + Pad + 14, dy + 66, (int)(DlgW - Pad * 2 - 28), 48,
                string.Empty, 24, UIFactory.TextWhite, NGUIText.Alignment.Left, 4);

            var listTop = dy + 126;
            var listH = DlgH - 126 - 96;  // 留出底部按钮区
            _scroll = UIFactory.Scroll(t, "list", dx + Pad, listTop, DlgW - Pad * 2, listH, 5, out _listContent);

            _tipLabel = UIFactory.TextVC(t, "tip", dx + Pad, dy + DlgH - 90, (int)(DlgW - Pad * 2 - 508), 30, string.Empty,
                22, UIFactory.BtnOrange, NGUIText.Alignment.Left, 4);

            var by = dy + DlgH - 82;
            UIFactory.Btn(t, "up", dx + Pad, by, 150, 54, "上一级", UIFactory.BtnGray, Color.white, 24, OnUp, 4);
            UIFactory.Btn(t, "cancel", dx + DlgW - Pad - 140, by, 140, 54, "取消", UIFactory.BtnGray, Color.white, 26, Close, 4);
            UIFactory.Btn(t, "ok", dx + DlgW - Pad - 140 - 170, by, 160, 54, "保存到此处", UIFactory.BtnGreen, Color.white,
                24, OnConfirm, 4);

            // 起始目录已不存在时从“此电脑”开始
            Enter(Directory.Exists(startDir) ? startDir : string.Empty);
        }

        /// <summary>
        /// Destroys the old rows and rebuilds them from scratch on every call. It returns early
        /// once Close has nulled the list. A read error, such as access being denied, is shown as a
        /// tip and leaves the list empty. The empty-folder hint appears only when the read
        /// succeeded.
        /// </summary>
        void Reload()
        {
            if (_listContent == null) return;
            NGUITools.DestroyChildren(_listContent);

            if (_pathLabel != null) _pathLabel.text = string.IsNullOrEmpty(_dir) ? "此电脑" : _dir;

            var entries = new List<string>();
            var ok = true;

            if (string.IsNullOrEmpty(_dir))
            {
                try
                {
                    var drives = Directory.GetLogicalDrives();
                    if (drives != null) entries.AddRange(drives);
                }
                catch (Exception e)
                {
                    ok = false;
                    SetTip("读取驱动器失败：" + e.Message);
                }
            }
            else
            {
                try
                {
                    var dirs = Directory.GetDirectories(_dir);
                    // Sorts case-insensitively by full path. Siblings share the same parent
                    // prefix, so this orders them by name.
                    Array.Sort(dirs, StringComparer.OrdinalIgnoreCase);
                    entries.AddRange(dirs);
                }
                catch (Exception e)
                {
                    ok = false;
                    SetTip("无法读取该目录：" + e.Message);
                }
            }

            var rowW = DlgW - Pad * 2 - 28;
            for (var i = 0; i < entries.Count; i++)
            {
                var full = entries[i];
                string caption;
                // Drives are captioned with their root path. Folders show their last path segment,
                // falling back to the full path when GetFileName returns nothing.
                if (string.IsNullOrEmpty(_dir))
                {
                    caption = full;
                }
                else
                {
                    caption = System.IO.Path.GetFileName(full);
                    if (string.IsNullOrEmpty(caption)) caption = full;
                }
                // Rows are stacked RowH (60) apart and are 54 high, which leaves a 6-unit gap.
                // full is a per-iteration local, so each lambda enters its own directory.
                var row = UIFactory.Btn(_listContent, "row" + i, 0, i * RowH, rowW, 54, caption,
                    UIFactory.BtnGray, UIFactory.TextWhite, 24, () => { Enter(full); }, 3);
                // Lets a drag that starts on a row scroll the list instead of being swallowed by
                // the button.
                if (_scroll != null) row.AddComponent<UIDragScrollView>().scrollView = _scroll;
            }

            if (ok && entries.Count == 0)
                SetTip(string.IsNullOrEmpty(_dir) ? "未找到可用的磁盘" : "该目录下没有子文件夹，可直接点“保存到此处”");

            if (_scroll != null)
            {
                _scroll.InvalidateBounds();
                _scroll.ResetPosition();
            }
        }

        /// <summary>
        /// An empty path shows the drive list. A path that no longer exists leaves _dir and the
        /// current listing unchanged and only shows a tip.
        /// </summary>
        void Enter(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                _dir = string.Empty;
                SetTip(string.Empty);
                Reload();
                return;
            }
            if (!Directory.Exists(path))
            {
                SetTip("目录不存在：" + path);
                return;
            }
            _dir = path;
            SetTip(string.Empty);
            Reload();
        }

        /// <summary>
        /// Does nothing at the drive list. From a drive root, GetParent returns null, so going up
        /// from C:\Users leads to C:\ and then to the drive list. Any exception also falls back to
        /// the drive list.
        /// </summary>
        void OnUp()
        {
            if (string.IsNullOrEmpty(_dir)) return;
            try
            {
                var parent = Directory.GetParent(_dir);
                _dir = parent != null ? parent.FullName : string.Empty;
            }
            catch (Exception)
            {
                _dir = string.Empty;
            }
            SetTip(string.Empty);
            Reload();
        }

        /// <summary>
        /// Refuses the drive list, and refuses a directory removed since it was listed. The
        /// callback and path are copied before Close, so the handler runs with the overlay gone and
        /// the host's content visible again.
        /// </summary>
        void OnConfirm()
        {
            if (string.IsNullOrEmpty(_dir))
            {
                SetTip("请先进入一个文件夹");
                return;
            }
            if (!Directory.Exists(_dir))
            {
                SetTip("目录不存在：" + _dir);
                return;
            }

            var cb = _onPicked;
            var path = _dir;
            Close();
            if (cb != null) cb(path);
        }

        /// <summary>
        /// Shows the host content and drops the widget references, which turns any later Reload or
        /// SetTip into a no-op before Unity destroys the object at the end of the frame.
        /// </summary>
        public void Close()
        {
            if (_closing) return;
            _closing = true;

            if (_host != null) _host.ShowContent();
            _listContent = null;
            _scroll = null;
            _pathLabel = null;
            _tipLabel = null;
            Destroy(gameObject);
        }

        void SetTip(string msg)
        {
            if (_tipLabel != null) _tipLabel.text = msg ?? string.Empty;
        }
    }
}

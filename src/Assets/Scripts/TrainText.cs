/*
 * Shows the instruction text for a training. Texts are read once, on first use, from a file into a
 * static dictionary shared by all instances and keyed by section name. ShowText looks up the
 * TipType's enum name.
 */
using System.Collections.Generic;
using System.IO;
using Globe;
using UnityEngine;

/// <summary>
/// 训练提示框：显示各训练的说明文字（文字在 StreamingAssets/TrainText.txt，每段以 [TipType 名] 开头）
/// </summary>
public class TrainText : MonoBehaviour
{
    public static TrainText _instance;

    public UILabel Lab_Text;

    private static Dictionary<string, string> _texts;

    public TrainText()
    {
        _instance = this;
    }

    void Awake()
    {
        Transform close = transform.Find("CloseBtn");
        if (close != null)
            UIEventListener.Get(close.gameObject).onClick = OnClose;
        NGUITools.SetActive(gameObject, false);
    }

    public void ShowText(TipType type)
    {
        string text;
        // A type with no section shows empty text.
        Lab_Text.text = Texts.TryGetValue(type.ToString(), out text) ? text : string.Empty;
        NGUITools.SetActive(gameObject, true);
    }

    void OnClose(GameObject obj)
    {
        NGUITools.SetActive(gameObject, false);
    }

    private static Dictionary<string, string> Texts
    {
        get
        {
            if (_texts == null)
            {
                _texts = new Dictionary<string, string>();
                string key = null;
                foreach (string raw in File.ReadAllLines(Application.streamingAssetsPath + "/TrainText.txt"))
                {
                    string line = raw.Trim();
                    // Lines starting with # after trimming are skipped.
                    if (line.StartsWith("#"))
                        continue;
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        // A [Name] header starts a section; a repeated header restarts it empty.
                        key = line.Substring(1, line.Length - 2);
                        _texts[key] = string.Empty;
                    }
                    else if (key != null && line.Length > 0)
                    {
                        // Non-empty lines are joined with newlines; blank lines, and lines before
                        // the first header, are dropped.
                        _texts[key] = _texts[key].Length == 0 ? line : _texts[key] + "\n" + line;
                    }
                }
            }
            return _texts;
        }
    }
}

/*
 * Builds a horizontally scrolling row of numbered level buttons. CreateLevelNow reads the saved
 * unlocked level for one of two modes from PlayerPrefs and runs CreateLevel as a coroutine.
 * CreateLevel clears the old items, waits briefly, and lays the new ones out alternating above and
 * below the centre line, locking those at or past the unlocked level. It then scales the row in
 * and scrolls it toward the current level. Drag events on this object are forwarded to the
 * parent's UIScrollView.
 */
using System.Collections;
using UnityEngine;

public class GameSixEdgeLevel : MonoBehaviour
{
    private Transform parent;

    private UIScrollView scrollView;

    public void Init()
    {
        parent = base.transform.Find("LevelParent");
    }

    public void SetScrollView(Vector3 pos)
    {
        // Moving the panel while shifting clipOffset by the opposite amount keeps the clip region
        // over the same area, so the content appears scrolled.
        parent.transform.localPosition = pos;
        parent.GetComponent<UIPanel>().clipOffset = (Vector2)pos * -1f;
    }

    public IEnumerator CreateLevel(int levelnum, int nowlevel, UIEventListener.VoidDelegate clicklisten)
    {
        NGUITools.DestroyChildren(parent);
        yield return new WaitForSeconds(0.1f);
        float fac = Screen.width / 1920f;
        scrollView = parent.GetComponent<UIScrollView>();
        UIEventListener.Get(base.transform.gameObject).onDrag = Drag;
        UIEventListener.Get(base.transform.gameObject).onDragEnd = DragEnd;
        UIEventListener.Get(base.transform.gameObject).onDragStart = DragStart;
        // Sizes scale from a 1920-pixel reference: 234 by 225 at 1920 wide, 117 by 112 at 960.
        Vector2Int itemsize = new Vector2Int(Mathf.FloorToInt(fac * 234f), Mathf.FloorToInt(fac * 225f));
        int width = Screen.width + Mathf.FloorToInt(fac * 800f);
        int side = 1;
        int spacex = (int)(0f * fac);
        int spacey = (int)(2f * fac);
        int itemNum = width / itemsize.x;
        for (int i = 0; i < levelnum; i++)
        {
            GameObject item = NGUITools.AddChild(parent.gameObject, PathologicalGames.PoolManager.Pools["GamePool"].prefabs["GameSixEdgeLevelItem"].gameObject);
            item.GetComponent<UISprite>().width = itemsize.x;
            item.GetComponent<UISprite>().height = itemsize.y;
            item.transform.Find("Label").GetComponent<UILabel>().text = (i + 1).ToString();
            // x advances one item width per index, starting half an item in from the left screen
            // edge. y flips sign each step through side. At 1920 wide, item 0 sits at (-843, 114)
            // and item 1 at (-609, -114).
            item.transform.localPosition = new Vector3(-Screen.width / 2 + (0.5f + i) * itemsize.x + i * spacex, side * (itemsize.y / 2 + spacey));
            item.transform.name = (i + 1).ToString();
            // Indices below nowlevel are unlocked: nowlevel 3 opens levels 1 to 3. Only those
            // items show their label and get the click handler.
            item.GetComponent<UISprite>().spriteName = ((i >= nowlevel) ? "sixedge_lock" : "sixedge_ppp");
            item.transform.Find("Label").gameObject.SetActive(i < nowlevel);
            if (i < nowlevel)
            {
                UIEventListener.Get(item).onClick = clicklisten;
            }
            side *= -1;
        }
        parent.localScale = Vector3.zero;
        TweenScale.Begin(parent.gameObject, 0.3f, Vector3.one).method = UITweener.Method.EaseInOut;
        // MoveLevel shifts the row by item width times (level - 1). With nowlevel 5 that is one
        // item left, and with nowlevel 1 it is three items right.
        MoveLevel(nowlevel - 3);
    }

    private void DragStart(GameObject obj)
    {
        scrollView.Press(pressed: true);
    }

    private void DragEnd(GameObject obj)
    {
        scrollView.Press(pressed: false);
    }

    private void Drag(GameObject obj, Vector2 dela)
    {
        // Drags are passed on only once CreateLevel has set scrollView and while this object is
        // active.
        if (scrollView && NGUITools.GetActive(this))
        {
            scrollView.Drag();
        }
    }

    public void CreateLevelNow(int levelnum, int type, UIEventListener.VoidDelegate clicklisten)
    {
        // parent is looked up again here, so this works even when Init has not run.
        parent = base.transform.Find("LevelParent");
        NGUITools.DestroyChildren(parent);
        // Type 0 reads the small-level key and any other type reads the medial key. Both default
        // to 1, so level 1 is open when nothing is saved.
        int nowlevel = ((type == 0) ? PlayerPrefs.GetInt(Globe.PlayerPrefsKey.sixedgesmalllevel, 1) : PlayerPrefs.GetInt(Globe.PlayerPrefsKey.sixedgemedialevel, 1));
        Debug.Log("CreateLevelNow" + nowlevel);
        StartCoroutine(CreateLevel(levelnum, nowlevel, clicklisten));
    }

    private void MoveLevel(int level)
    {
        float fac = Screen.width / 1920f;
        int itemWidth = Mathf.FloorToInt(fac * 234f);
        SetScrollView(new Vector3(-itemWidth * (level - 1), 0f, 0f));
    }
}

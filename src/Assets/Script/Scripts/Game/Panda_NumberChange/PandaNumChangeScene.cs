/*
 * Plays a one-second shader transition on an NGUI UITexture. StartTween loads a numbered texture,
 * resets fac and has iTween drive it from 0 to 1. The object hides itself when the tween ends. The
 * render callback passes fac to the material as _ChangeFac each time the texture renders.
 */
using System.Collections;
using UnityEngine;

public class PandaNumChangeScene : MonoBehaviour
{
    private UITexture _tex;
    public float fac;
    public Material mCurMaterial;
    private void Awake()
    {

        _tex = GetComponent<UITexture>();
        _tex.mOnRender = OnRenderCallback;
        _tex.material = this.mCurMaterial;        
        // Hidden from Awake onward; StartTween re-enables it.
        gameObject.SetActive(false);

    }
    private void OnRenderCallback(Material mat)
    {
        mat.SetFloat("_ChangeFac", fac);
    }
    void Start () {
		
	}

    public void Reset()
    {
        fac = 0;
    }

    public void StartTween(int index)
    {
        gameObject.SetActive(true);
        // Resource names are 1-based, so index 0 loads texture/game/pandanum/1.
        Texture2D t2d = Resources.Load("texture/game/pandanum/" + (index + 1)) as Texture2D;
        _tex.mainTexture = t2d;

        Reset();
        Hashtable table = new Hashtable();
        table.Add("time", 1f);
        table.Add("from", 0f);
        table.Add("to", 1f);
        // iTween calls these methods by name. AnimationUpdata receives the current float each
        // frame, and AnimationEnd receives the string "end".
        table.Add("oncompleteparams", "end");
        table.Add("oncomplete", "AnimationEnd");
        table.Add("onupdate", "AnimationUpdata");
        iTween.ValueTo(this.gameObject, table);
    }

    public void AnimationUpdata(object obj)
    {
        fac = (float)obj;
        // Also written to mCurMaterial as Fac, separately from the _ChangeFac set in the render
        // callback.
        mCurMaterial.SetFloat("Fac", fac);
    }
    private void AnimationEnd(string f)
    {
        Debug.Log("end : " + f);
        gameObject.SetActive(false);
    }

    void Update () {
		
	}
}

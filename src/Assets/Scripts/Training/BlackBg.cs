using UnityEngine;

public class BlackBg : MonoBehaviour {
    private void Awake()
	{
        // Fully opaque from the first frame; Start then fades to 0 over 1s and destroys it.
        transform.GetComponent<UIPanel>().alpha = 1f;
    }

    // Use this for initialization
    void Start () {
        TweenAlpha t = TweenAlpha.Begin(gameObject, 1f, 0f, 0.0f);
        t.onFinished.Add(new EventDelegate(OnFinished));
    }
	
    void OnFinished()
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update () {
	
	}
}

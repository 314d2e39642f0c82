/*
 * Runs a tap-the-numbers-in-order exercise on a rotating board. Init wires every WeakNumberItem
 * child to OnNumClick. A tap is correct when its number equals _config.nowValue, which then
 * advances, and the number's label is cleared. The round finishes once AllNum itself is tapped
 * correctly.
 */
using UnityEngine;

public class Weak_Number_Logic : MonoBehaviour
{
    public delegate void OnFinished();

    OnFinished _Finish;
    System.Action<bool> _OnClick;
    NumberConfig _config;

    bool isStop = false;
    bool _finished = false;
    public void Init(NumberConfig config, OnFinished success = null, System.Action<bool> onclick = null)
    {
        _config = config;
        _Finish = success;
        _OnClick = onclick;
        WeakNumberItem[] list = transform.GetComponentsInChildren<WeakNumberItem>();
        foreach (WeakNumberItem item in list)
        {
            UIEventListener.Get(item.gameObject).onClick = OnNumClick;
        }
    }

    void OnNumClick(GameObject obj)
    {
        if (_finished)
        {
            return;
        }

        WeakNumberItem item = obj.GetComponent<WeakNumberItem>();

        if (item == null)
        {
            return;
        }

        int number = item.GetNumber();

        bool state = number == _config.nowValue;

        if (_OnClick != null)
        {
            _OnClick(state);
        }

        if (state)
        {
            _config.nowValue++;
            Transform label = obj.transform.Find("Label");
            if (label != null)
            {
                label.GetComponent<UILabel>().text = string.Empty;
            }
        }

        // With AllNum 9 and nowValue 9, tapping 9 raises nowValue to 10 and finishes; _finished
        // then blocks further taps.
        if ((number == _config.AllNum) && _config.nowValue > _config.AllNum)
        {
            _finished = true;
            if (_Finish!= null)
            {
                Debug.Log("成功");
                _Finish();
            }
        }

    }

    void Update()
    {
        // Spins the board around z by Rotation_Speed degrees per second.
        transform.Rotate(new Vector3(0, 0, Time.deltaTime * _config.Rotation_Speed));
    }

}

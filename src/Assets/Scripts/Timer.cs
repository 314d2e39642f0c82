/*
 * Counts elapsed seconds from Time.deltaTime each time the owner calls Update, once per frame, and
 * sets a tick flag on each whole-second boundary. Start resets the count. Reaching _time fires the
 * event and either wraps for another round or stops.
 */
using UnityEngine;

/// <summary>
/// 按帧累计时间的计时器：到时触发事件，可重复计时
/// </summary>
public class Timer
{
    public delegate void EventHandler();

    private float _time;
    private float _spendtime;
    private bool _isrun;
    private bool _trick;
    private EventHandler _timeover;

    public Timer(float time)
    {
        _time = time;
    }

    public void SetTimeOverEvent(EventHandler handler)
    {
        _timeover = handler;
    }

    public void Start()
    {
        _spendtime = 0;
        _isrun = true;
    }

    public void Stop()
    {
        _isrun = false;
    }

    public void Update()
    {
        Update(true);
    }

    /// <param name="repeat">到时后是否重新计时</param>
    public void Update(bool repeat)
    {
        // Cleared on every call, so the flag is true only for the frame in which a whole second
        // was crossed.
        _trick = false;
        if (!_isrun)
            return;
        float last = _spendtime;
        _spendtime += Time.deltaTime;
        //每过一整秒记一次
        _trick = Mathf.FloorToInt(_spendtime) != Mathf.FloorToInt(last);
        if (_spendtime >= _time)
        {
            if (repeat)
                _spendtime -= _time;
            else
                _isrun = false;
            if (_timeover != null)
                _timeover();
            //到时后停下的计时器停在终点
            if (!_isrun)
                _spendtime = _time;
        }
    }

    /// <summary>
    /// 本帧是否刚好过了一整秒
    /// </summary>
    public bool GetTrick()
    {
        return _trick;
    }

    /// <summary>
    /// 已计时的秒数
    /// </summary>
    public float GetSpendTime()
    {
        return _spendtime;
    }
}

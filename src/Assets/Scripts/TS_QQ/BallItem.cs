/*
 * Holds one balloon's motion state and start point. SetStPos records the start, resets t to 0 and
 * moves the balloon there; SetBallDead marks it dead and hides it.
 */
using UnityEngine;

/// <summary>
/// 同时视9 的气球
/// </summary>
public class BallItem : MonoBehaviour
{
    public bool isDead;
    public float speed;
    public float t;
    public Globe.MotionType MotionType;
    public Globe.BallType ItemType;

    private Vector3 _stpos;

    /// <summary>
    /// 设定出发位置并放到那里
    /// </summary>
    public void SetStPos(Vector3 pos)
    {
        _stpos = pos;
        t = 0;
        transform.localPosition = pos;
    }

    public Vector3 GetStPos()
    {
        return _stpos;
    }

    /// <summary>
    /// 气球被击破
    /// </summary>
    public void SetBallDead()
    {
        isDead = true;
        gameObject.SetActive(false);
    }
}

/*
 * Holds shared grid spacing and counts for training configs; Init zeroes ChangeIndex, Init(num)
 * also sets both counts to num, and Clear is an empty hook for subclasses.
 */
using UnityEngine;

public class BaseConfig {

    public int ChangeIndex;
    public float Horizontal_Space = 100;
    public float Vertical_Space = 100;
    public int Horizontal_Numbers = 7;
    public int Vertical_Numbers = 5;



    public BaseConfig()
    { }
    public virtual void Init()
    {
        ChangeIndex = 0;
    }
    public virtual void Init(int num)
    {
        ChangeIndex = 0;
        Horizontal_Numbers = num;
        Vertical_Numbers = num;
    }
    public virtual void Clear()
    {
    }
    
}

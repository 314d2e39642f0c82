/*
 * Holds the current value and whether answers may be touched now.
 */
using UnityEngine;

public class TS_Find_Config : BaseConfig
{
	public int CurrentValue;

	public bool CanTouchAnswer;
}

/*
 * Turns keyboard and mouse input into calls on callback slots that other code fills and empties.
 * Update runs once per frame and checks the inputs in a fixed order: left mouse button, the four
 * arrows, the digits 1 to 9, then Backspace. Arrows use GetKey, so their callbacks fire every
 * frame while held. Digits and Backspace use GetKeyDown and fire once per press, with the top-row
 * key and the keypad key giving the same number. The success callback, when set, runs every frame
 * regardless of input. ClearDelege empties every slot at once.
 */
using UnityEngine;

public class OnKeyBoardToggle : MonoBehaviour {
	
	/// <summary>
	/// Set by the constructor, so it refers to the instance constructed last.
	/// </summary>
	public static OnKeyBoardToggle _instance;
	
	//---------------------------------------------------
	public KeyDownDelege leftArrowDown;
	public KeyDownDelege rightArrowDown;
	public KeyDownDelege UpArrowDown;
	public KeyDownDelege DownArrowDown;
	public KeyDownDelege BackSpaceDown;
	
	public NumberDownDelege NumberDown;
	
	public MouseLeftOnDelege mouseleftdown;
	public SuccessDelege successDelege;
	
	//------------------------------------------------
	public OnKeyBoardToggle()
	{
		_instance = this;
	}
	
	
	// Use this for initialization
	public void Start () {
		
	}
	
	/// <summary>
	/// Replaces all four arrow callbacks together; null switches a direction off.
	/// </summary>
	public void SetArrowDelege(KeyDownDelege l , KeyDownDelege r , KeyDownDelege u, KeyDownDelege d )
	{
		leftArrowDown = l;
		rightArrowDown = r;
		UpArrowDown = u;
		DownArrowDown = d;
	}
	public void SetMouseLeftDelege(MouseLeftOnDelege m)
	{
		mouseleftdown = m;
	}
	
	public void SetNumberDelege(NumberDownDelege n)
	{
		NumberDown = n;
	}
	
	public void SetBackSpaceDelege(KeyDownDelege n)
	{
		BackSpaceDown = n;
	}
	
	public void SetSuccessDelehe(SuccessDelege s)
	{
		successDelege = s;
	}
	
	/// <summary>
	/// Resets every slot, including mouse, number and Backspace, which SetArrowDelege leaves
	/// untouched.
	/// </summary>
	public void ClearDelege()
	{
		leftArrowDown = null;
		rightArrowDown = null;
		UpArrowDown = null;
		DownArrowDown = null;
		
		successDelege = null;
		BackSpaceDown = null;
		NumberDown = null;
		mouseleftdown = null;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetMouseButtonDown(0))
		{
			if(mouseleftdown != null)
				mouseleftdown();
		}
		
		if(Input.GetKey(KeyCode.LeftArrow))
		{
			if(leftArrowDown != null)
				leftArrowDown();
		}
		if(Input.GetKey(KeyCode.RightArrow))
		{
			if(rightArrowDown != null)
				rightArrowDown();
		}
		if(Input.GetKey(KeyCode.UpArrow))
		{
			if(UpArrowDown != null)
				UpArrowDown();
		}
		if(Input.GetKey(KeyCode.DownArrow))
		{
			if(DownArrowDown != null)
				DownArrowDown();
		}
		
		
		// 数字键盘是KeyCode.Keypad1
		if(Input.GetKeyDown (KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
		{
			if(NumberDown != null)
				NumberDown(1);
		}
		
		if(Input.GetKeyDown (KeyCode.Alpha2)|| Input.GetKeyDown(KeyCode.Keypad2))
		{
			if(NumberDown != null)
				NumberDown(2);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha3)|| Input.GetKeyDown(KeyCode.Keypad3))
		{
			if(NumberDown != null)
				NumberDown(3);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha4)|| Input.GetKeyDown(KeyCode.Keypad4))
		{
			if(NumberDown != null)
				NumberDown(4);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha5)|| Input.GetKeyDown(KeyCode.Keypad5))
		{
			if(NumberDown != null)
				NumberDown(5);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha6)|| Input.GetKeyDown(KeyCode.Keypad6))
		{
			if(NumberDown != null)
				NumberDown(6);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha7)|| Input.GetKeyDown(KeyCode.Keypad7))
		{
			if(NumberDown != null)
				NumberDown(7);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha8)|| Input.GetKeyDown(KeyCode.Keypad8))
		{
			if(NumberDown != null)
				NumberDown(8);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha9)|| Input.GetKeyDown(KeyCode.Keypad9))
		{
			if(NumberDown != null)
				NumberDown(9);
		}
		
		if(Input.GetKeyDown(KeyCode.Backspace))
		{
			if(BackSpaceDown != null)
				BackSpaceDown();
		}
		// Runs after all input handling, so it sees any state the key callbacks changed in the
		// same frame.
		if(successDelege != null)
			successDelege();
	}
	
	
	
	
	public delegate void MouseLeftOnDelege();
	
	
	public delegate void KeyDownDelege();
	
	public delegate void NumberDownDelege(int index);
	
	public delegate void SuccessDelege();
	
}

/*
 * Hands board setup to the JumpChessBoard component on the child Board.
 */
using UnityEngine;

public class GameJumpChessConfig:BaseConfig
{
	public GameJumpChessConfig ()
	{
	}
	public void CreateTex(Transform trans,MonoBehaviour mono){
		trans.Find ("Board").GetComponent<JumpChessBoard> ().CreateTex (mono);
	}
}

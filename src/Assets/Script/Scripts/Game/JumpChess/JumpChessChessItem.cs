/*
 * Keeps the board point passed to SetChessInfo in _point for other scripts to read.
 */
using UnityEngine;

public class JumpChessChessItem : MonoBehaviour
{
    public  Vector2 _point;

    public void SetChessInfo(JumpChessIdentify identify, ChessType type , Vector2 point,int chessid)
    {
        _point = point;
    }




    void Start () {
		
	}
}

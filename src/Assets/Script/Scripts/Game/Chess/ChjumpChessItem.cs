/*
 * Holds a piece's type byte, board index and id for other scripts to read.
 */
using UnityEngine;

public class ChjumpChessItem : MonoBehaviour
{
    public byte chesstype;
    public int chessindex;
    public int chessid;
    public ChjumpChessItem()
    {

    }
}

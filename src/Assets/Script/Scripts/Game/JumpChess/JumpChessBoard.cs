using UnityEngine;

public class JumpChessBoard : MonoBehaviour
{
    public void CreateTex(MonoBehaviour mono)
    {
    }
}

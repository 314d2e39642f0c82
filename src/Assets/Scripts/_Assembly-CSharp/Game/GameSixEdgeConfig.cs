using UnityEngine;

public class GameSixEdgeConfig : MonoBehaviour
{
}

/*
 * Init finds the BlackWhiteChessBoard under parent and starts its game.
 */
using UnityEngine;

public class GameBlackWhiteConfig : BaseConfig {
	public GameBlackWhiteConfig()
    {

    }
    public void Init(Transform parent)
    {
        parent.GetComponentInChildren<BlackWhiteChessBoard>().StartGame();
    }
}

/*
 * Keeps a level number and three SettigInfo records, reachable through the static instance()
 * accessor, which returns the instance constructed last.
 */
using UnityEngine;

public class GameRecord : MonoBehaviour {
	
	private static GameRecord _instance;
	
	public int LianJieLevel;
	
	public GameRecord()
	{
		_instance = this;
	}
	
	public static GameRecord instance()
	{
		return _instance;
	}
	
	public SettigInfo trainsettinfo = new SettigInfo();
	
	public SettigInfo doublesettinfo = new SettigInfo();
	
	public SettigInfo singlesettinfo = new SettigInfo();
	
	
	
}

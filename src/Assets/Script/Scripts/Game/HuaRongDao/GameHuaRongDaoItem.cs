using UnityEngine;

/// <summary>
/// Start and Update are empty, so attaching this component adds no behaviour.
/// </summary>
public class GameHuaRongDaoItem : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}

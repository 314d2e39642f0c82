/*
 * A MonoBehaviour whose Start and Update are empty, so it adds no behavior.
 */
using UnityEngine;

public class ThreeD_TS_Number_Logic : MonoBehaviour {

    void Start () {
	
	}
	
	void Update () {
	
	}
}

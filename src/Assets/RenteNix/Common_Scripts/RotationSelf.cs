using UnityEngine;

public class RotationSelf : MonoBehaviour {

	public RotationSelf () {

	}
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		// Spins about Z at 20 degrees per second in the negative direction, independent of frame
		// rate.
		transform.Rotate (0f, 0f, - Time.deltaTime * 20);
	}
}

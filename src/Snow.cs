using UnityEngine;

/// <summary>
/// Keeps this object at a fixed offset from the object named "Car", e.g. a snow emitter. It needs a
/// "Car" object when it starts.
/// </summary>
public class Snow : MonoBehaviour {

    Transform target;
    public Vector3 offset;

    // Use this for initialization
    void Start () {
        target = GameObject.Find("Car").transform;
    }
	
	// Update is called once per frame
	void Update () {
        transform.position = target.position + offset;
	}
}

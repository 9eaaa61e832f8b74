/*
 * Makes a camera ease toward its target plus an offset every frame; in rotate mode the offset
 * grows with the target's speed and the camera keeps looking at the target.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{

	public Transform target;
	public Vector3 offset;
	private float zoom = 2;
	public float maxZoom = 6;
	public bool rotate = true;

	void Update ()
	{
		// Zoom eases toward squared speed over 50, capped at maxZoom; speed 10 gives 2, which
		// shifts the camera 0.5 right, 1 up and 2 back.
		zoom = Mathf.Lerp(zoom, target.GetComponent<Rigidbody2D>().velocity.sqrMagnitude / 50, Time.deltaTime);
		if(zoom > maxZoom) zoom = maxZoom;
		if(rotate)
		{
			transform.position = Vector3.Lerp(transform.position, target.position + new Vector3(offset.x + zoom / 4, offset.y + zoom / 2, offset.z - zoom), Time.deltaTime * 5);
			transform.LookAt(target.position);
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * 5);
		}
	}

	public void Blur(bool value)
	{
		GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = value;
	}
}

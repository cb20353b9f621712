/*
 * Turns the object every frame toward the camera's horizontal position only, so it faces the
 * camera while staying upright.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera cameraToLookAt;
 
    void Start()
    {
        cameraToLookAt = Camera.main;
    }
	
	// Update is called once per frame
	void Update () 
	{
        Vector3 v = cameraToLookAt.transform.position - transform.position;
        v.x = v.z = 0.0f;
        transform.LookAt(cameraToLookAt.transform.position - v);
	}
}

// Stand-in for the vehicle-physics asset (RCC): no physics, the host moves the cars.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
	public bool canControl = true;
	public bool AIController;
	public float gasInput, brakeInput, steerInput, handbrakeInput, boostInput;
	public bool engineRunning = true;

	public void KillEngine ()
	{
		engineRunning = false;
	}
}

// The race camera: it follows behind the player's car.
public class RCC_Camera : MonoBehaviour
{
	public Transform playerCar;

	public Camera GetCam ()
	{
		return GetComponentInChildren<Camera> ();
	}

	void Update ()
	{
		if (!playerCar)
			return;
		transform.forward = playerCar.forward;
		transform.position = playerCar.position - playerCar.forward * 10 + new Vector3 (0, 5, 0);
	}
}

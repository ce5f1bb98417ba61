using UnityEngine;

/// <summary>
/// One wheel of the car. Each physics step it looks for the ground within its reach below; on the
/// ground a driven wheel pushes the body toward the motor's speed, and every wheel holds the body
/// against sliding along its own right, so the turned front wheels steer the car.
/// </summary>
public class Wheel : MonoBehaviour
{
	public Car car;
	public bool driven = false;
	public float speed = 0;
	public bool wheeloff = true;
	public float reach = 0.5f;
	public float grip = 4;
	bool skidding = false;
	RaycastHit hit;
	
	public void FixedUpdate() {
		if (GameManager.pausing) return;
		wheeloff = !Physics.Raycast(transform.position, -transform.up, out hit, reach);
		if (wheeloff) {
			// A front wheel up while the car is on the ground is a wheelie.
			if ((transform == car.wheelFL || transform == car.wheelFR) && car.col_onGround) car.playWheelie();
			return;
		}
		Rigidbody body = car.rigidbody;
		Vector3 pointVelocity = body.GetPointVelocity(hit.point);
		if (driven) {
			// The push grows with the gap to the motor's speed, times the nitro factor; the road's
			// reaction slows the motor in turn.
			float gap = speed*GameManager.nitro - Vector3.Dot(pointVelocity, transform.forward);
			body.AddForceAtPosition(transform.forward*gap*body.mass, hit.point);
			car.AddForceOnMotor(-gap*Time.deltaTime);
		}
		// A skidding wheel keeps a quarter of its grip.
		float sideGrip = skidding ? grip*0.25f : grip;
		body.AddForceAtPosition(transform.right*-Vector3.Dot(pointVelocity, transform.right)*sideGrip*body.mass, hit.point);
	}
	
	public void skidWheel(bool skid) {
		if (skid && !skidding) car.playTyreSound();
		skidding = skid;
	}
}

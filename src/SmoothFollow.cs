/*
 * Moves a camera that follows a car in four modes: a damped chase view, a high top-down view, a
 * first-person view copied from targetPOV, and a view eased toward targetLock. Start applies the
 * default mode's settings and waits for target before setting amReady, which gates all of
 * LateUpdate. Each LateUpdate reads camera-switch input, reapplies mode settings when cam_change
 * is set, adjusts motion blur and field of view, and then places the camera. A linecast and a
 * collision handler let the camera's sphere collider become a trigger and ride higher when it
 * meets objects whose names contain "evel".
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour
{
	public Transform target;

	public Rigidbody targetRB;

	public Transform targetCam;

	public Transform targetLock;

	public Transform targetPOV;

	public int cam;

	private bool cam_change;

	public float targetHeight;

	public float distance = 3.5f;

	public float height = 1.4f;

	public bool cam_trigger;

	public float heightDamping = 6f;

	public float rotationDamping = 6f;

	public float turnFromInput = 25f;

	/// <summary>
	/// Extra height added after touching an "evel" collider; it decays back toward zero over time.
	/// </summary>
	private float hDiff;

	private RaycastHit hit;

	public LayerMask mask = -1;

	private bool starting;

	private bool checkingTrigger;

	public SphereCollider mySphereCollider;

	public MotionBlur myMotionBlur;

	public Car carLogic;

	private bool amReady;

	private Transform myT;

	private Rigidbody myR;

	public void Awake()
	{
		myT = transform;
		myR = rigidbody;
	}

	public IEnumerator Start()
	{
		// The same mode settings are applied again in LateUpdate when the camera is switched, but
		// that path sets mass 10 rather than 50.
		cam = GameManager.opt_def_camera;
		mySphereCollider = (SphereCollider)gameObject.GetComponent(typeof(SphereCollider));
		myMotionBlur = (MotionBlur)gameObject.GetComponent(typeof(MotionBlur));
		if (cam == 1)
		{
			targetHeight = 1f;
			distance = 4f;
			height = 1.5f;
			heightDamping = 10f;
			rotationDamping = 10f;
			turnFromInput = 25f;
			mySphereCollider.radius = 1f;
			myR.mass = 50f;
		}
		if (cam == 2)
		{
			targetHeight = 1.5f;
			distance = 6f;
			height = 8f;
			heightDamping = 4f;
			rotationDamping = 4f;
			turnFromInput = 25f;
			mySphereCollider.radius = 0.5f;
			myR.mass = 50f;
		}
		if (cam == 3)
		{
			// Modes 3 and 4 place the camera directly every frame, so the collider is shrunk to
			// nothing and the mass made tiny.
			mySphereCollider.radius = 0f;
			myR.mass = 0.001f;
		}
		if (cam == 4)
		{
			mySphereCollider.radius = 0f;
			myR.mass = 0.001f;
		}
		// Until target is assigned, amReady stays false and LateUpdate does nothing, so target and
		// targetRB are not read before this point.
		while (!target)
		{
			yield return null;
		}
		targetRB = target.rigidbody;
		amReady = true;
	}

	public void LateUpdate()
	{
		if (amReady && !GameManager.pausing)
		{
			// Cycles through modes 1 to 4, and a press while in mode 4 wraps back to 1.
			if (Input.GetKeyDown("joystick button 4"))
			{
				cam++;
				if (cam > 4)
				{
					cam = 1;
				}
				cam_change = true;
				GameManager.instance.playMenuSound("Switch");
			}
			if (Input.GetKeyUp("1") || Input.GetKeyUp("[1]") || Input.GetButtonUp("Camera Normal"))
			{
				cam = 1;
				cam_change = true;
				GameManager.instance.playMenuSound("Switch");
			}
			if (Input.GetKeyUp("2") || Input.GetKeyUp("[2]") || Input.GetButtonUp("Camera Top Down"))
			{
				cam = 2;
				cam_change = true;
				GameManager.instance.playMenuSound("Switch");
			}
			if (Input.GetKeyUp("3") || Input.GetKeyUp("[3]") || Input.GetButtonUp("Camera POV"))
			{
				cam = 3;
				cam_change = true;
				GameManager.instance.playMenuSound("Switch");
			}
			if (Input.GetKeyUp("4") || Input.GetKeyUp("[4]") || Input.GetButtonUp("Camera Locked Behind"))
			{
				cam = 4;
				cam_change = true;
				GameManager.instance.playMenuSound("Switch");
			}
			// Mode settings are reapplied only on the frame a switch happens, so adjustments made
			// between switches are otherwise left alone.
			if (cam_change)
			{
				if (cam == 1)
				{
					targetHeight = 1f;
					distance = 4f;
					height = 1.5f;
					heightDamping = 10f;
					rotationDamping = 10f;
					turnFromInput = 25f;
					mySphereCollider.radius = 1f;
					myR.mass = 10f;
				}
				else if (cam == 2)
				{
					targetHeight = 1.5f;
					distance = 6f;
					height = 8f;
					heightDamping = 4f;
					rotationDamping = 4f;
					turnFromInput = 25f;
					mySphereCollider.radius = 0.5f;
					myR.mass = 10f;
				}
				else if (cam == 3)
				{
					mySphereCollider.radius = 0f;
					myR.mass = 0.001f;
				}
				else if (cam == 4)
				{
					mySphereCollider.radius = 0f;
					myR.mass = 0.001f;
				}
				cam_change = false;
			}
			// Until GameManager.can_start is set, the collider is forced solid every frame; after
			// that, the linecast logic below controls it.
			if (!starting)
			{
				mySphereCollider.isTrigger = false;
			}
			if (GameManager.can_start && !starting)
			{
				starting = true;
			}
			if (GameManager.opt_motionblur && GameManager.opt_motionblurscale && (cam == 1 || cam == 3 || cam == 4))
			{
				// Example: myRM 20 gives blur 0.4 and a field of view of 80; myRM 100 reaches the
				// caps of 0.7 and 110.
				myMotionBlur.blurAmount = Mathf.Clamp(carLogic.myRM * 0.02f, 0.2f, 0.7f);
				Camera.main.fieldOfView = 70f + Mathf.Clamp(carLogic.myRM * 0.5f, 0f, 40f);
			}
			if (hDiff > 0f)
			{
				// Each frame moves hDiff toward zero by a fraction equal to deltaTime, so the
				// decay slows as it nears zero.
				hDiff = Mathf.Lerp(hDiff, 0f, Time.deltaTime);
			}
			if (GameManager.teleporting && GameManager.teleportingCam)
			{
				// Both flags are cleared, so this jump happens once per teleport.
				Vector3 position = target.position;
				position.z -= 3.5f;
				position.y += 1.4f;
				myT.position = position;
				GameManager.teleporting = false;
				GameManager.teleportingCam = false;
			}
			if (cam == 1)
			{
				if (!cam_trigger)
				{
					if (GameManager.opt_camerarotdampening)
					{
						// Damping drifts toward the car's spin rate, so faster spinning makes the
						// camera follow more tightly.
						rotationDamping = Mathf.Lerp(rotationDamping, Mathf.Abs(myR.angularVelocity.magnitude), Time.deltaTime * 1f);
					}
					distance = 4f;
					height = 1.5f + hDiff;
				}
			}
			else if (cam == 2)
			{
				distance = 6f;
				height = 8f;
			}
			if (cam < 3)
			{
				// When the line from the camera to targetCam crosses an "evel" object, the
				// collider becomes a trigger so the camera can pass through. When it hits
				// something else, the collider turns solid again after two seconds, and
				// checkingTrigger keeps only one such coroutine running.
				if (Physics.Linecast(myT.position, targetCam.position, out hit, mask))
				{
					if (hit.transform.name.IndexOf("evel") > -1)
					{
						mySphereCollider.isTrigger = true;
					}
					else if (mySphereCollider.isTrigger && !checkingTrigger)
					{
						StartCoroutine(makemeaCollider());
					}
				}
				float wantedRotationAngle = 0f;
				// A sleeping rigidbody leaves the wanted heading at 0; otherwise the heading
				// follows the direction of travel.
				if (!targetRB.IsSleeping())
				{
					wantedRotationAngle = Quaternion.LookRotation(targetRB.velocity).eulerAngles.y;
				}
				// Steering input swings the heading by up to turnFromInput degrees either way
				// before damping.
				wantedRotationAngle += Input.GetAxisRaw("Horizontal") * turnFromInput;
				float wantedHeight = target.position.y + height;
				float currentRotationAngle = myT.eulerAngles.y;
				float currentHeight = myT.position.y;
				currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
				// Pan input is added after damping, so it takes effect at once.
				currentRotationAngle += Input.GetAxisRaw("camPAN") * 15f;
				currentHeight = Mathf.Lerp(currentHeight, wantedHeight + hDiff, heightDamping * Time.deltaTime);
				Quaternion rotation = Quaternion.Euler(0f, currentRotationAngle, 0f);
				Vector3 position = targetCam.position;
				// The copy is taken before the offsets, so the camera looks at targetCam itself
				// rather than the raised point.
				Vector3 lookAtPoint = position;
				position.y += targetHeight;
				position -= rotation * Vector3.forward * distance;
				myT.position = Vector3.Lerp(myT.position, position, Time.deltaTime * 6f);
				Vector3 newPosition = myT.position;
				// Horizontal placement eases at 6 × deltaTime, while height follows the separate
				// heightDamping result.
				newPosition.y = currentHeight;
				myT.position = newPosition;
				myT.LookAt(lookAtPoint);
			}
			else if (cam == 3)
			{
				myT.position = targetPOV.position;
				myT.rotation = targetPOV.rotation;
			}
			else if (cam == 4)
			{
				myT.position = Vector3.Lerp(myT.position, targetLock.position, Time.deltaTime * 12f);
				myT.LookAt(target);
			}
		}
	}

	public IEnumerator makemeaCollider()
	{
		checkingTrigger = true;
		// The collider stays a trigger for at least these two seconds.
		yield return new WaitForSeconds(2f);
		mySphereCollider.isTrigger = false;
		checkingTrigger = false;
	}

	public void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.name.IndexOf("evel") > -1)
		{
			// Each contact adds 1 to hDiff, which raises the follow height in modes 1 and 2.
			hDiff += 1f;
		}
	}
}

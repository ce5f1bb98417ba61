/*
 * Drives a player car: FixedUpdate reads input, works out motor torque, acceleration, steering
 * angle and engine audio from the rigidbody's speed, and writes motorSpeed into the attached Wheel
 * scripts. Update reads each Wheel's wheeloff flag back to decide whether the car is airborne,
 * then handles jump, reset, mirror, braking, hang time, super spins and exhaust effects. Trigger
 * and collision callbacks score pickups, switch power-ups on in the static GameManager and pick
 * crash sounds by speed. Awake links every Wheel to this car first, and GameManager.can_start and
 * pausing gate nearly all per-frame work.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Car: MonoBehaviour
{
	public GUISkin mySkin;
	public ParticleEmitter exhaust_l, exhaust_r;
	public Light exlight_l, exlight_r;
	public GameObject nitrolight_l, nitrolight_r;
	public ParticleEmitter teleport_particle, pink_particles, green_particles, yellow_particles, blue_particles, red_particles, ss_particles;
	public AudioSource audio_engine, audio_spinout, audio_hangtime, audio_brakes, audio_jump, audio_skid, audio_bump, audio_crash, audio_bonus, audio_tyre, audio_reset, audio_wheelie, audio_speedTick, audio_pickupMirror;
	public AudioClip[] tyreSounds;
	public AudioClip[] crashSoundsBig;
	public AudioClip[] crashSoundsMed;
	public AudioClip[] crashSoundsSmall;
	public AudioClip teleportAudio, bonusGreen, bonusYellow, bonusPink, pickupSuperjump, pickupGravity, pickupMirror, pickupNitro, pickupTeleport, pickupSlider, jumpNormal, jumpSuper, bubbleCollect, bubbleError;
	public GameObject headlightL, headlightR;
	
	/// <summary>
	/// Allows one hang-time point per flight; it is cleared when the point is scored and set again
	/// on landing.
	/// </summary>
	bool canHT = true;
	int count_1to41 = 0;
	/// <summary>
	/// Found by name in Start; the show coroutines toggle their guiTexture as timed on-screen
	/// banners.
	/// </summary>
	GameObject superspinout, trickmaster, collectedError;
	GUIText nextBubble;
	GameObject rev_mirror;
	public GameObject arrow;
	/// <summary>
	/// Object named by the next bubble number; FixedUpdate turns the arrow toward it in "1to21"
	/// mode.
	/// </summary>
	Transform arrowTarget;
	
	public Transform camPOV, camLOCK, camTARGET;
	public SmoothFollow camMAIN;
	
	public Transform wheelFL, wheelFR, wheelBL, wheelBR;
 	public TrailRenderer wheelFL_trail, wheelFR_trail, wheelBL_trail, wheelBR_trail;
 	
 	/// <summary>
 	/// Seconds spent airborne in the current flight; past 3.3 s one hang time scores.
 	/// </summary>
 	float flyTime = 0;
 	float wheelTime = 0;
 	/// <summary>
 	/// Seconds both front wheels have been off during a wheelie attempt; 0.5 s scores one wheelie.
 	/// </summary>
 	float wheelieTime = 0;
 	
 	public bool frontWheelSteering = false;
 	public bool rearWheelSteering = false;
 	public bool frontWheelDrive = false;
 	public bool rearWheelDrive = false;
 	
 	public float minSteeringAngle = 0;
 	public float maxSteeringAngle = 0;
 	public float highSpeed = 0;
 	
	public float motorMass = 1;
 	public float motorDrag = 0;
 	public float maxAcceleration = 0;
 	public float maxMotorSpeed = 0;
 	public float minTorque = 0;
 	public float maxTorque = 0;
 
 	public Vector3 centerOfMass;
 	private RaycastHit hit;
 	/// <summary>
 	/// Starts true, so jump and reset are refused until Update's first ground check clears it.
 	/// </summary>
 	bool offGround = true;
 	
 	public bool col_onGround = false;
 	
	/// <summary>
	/// Each holds a Time.fixedTime value; the matching action is refused until the clock passes it,
	/// which gives each action a cooldown.
	/// </summary>
	float nextJump = 0;
	float nextReset = 0;
	float nextMirror = 0;
	float nextTeleport = 0;
	float nextWheelie = 0;
	float nextHit = 0;
	
	/// <summary>
	/// Seconds of continuous fast spin in the air; past 0.8 s a super spin is awarded.
	/// </summary>
	float spinner = 0;
	bool cansuperspin = false;
	int old_superspin = 0;
	int old_hangtime = 0;
	
	/// <summary>
	/// The back right wheel may be absent (car choice 5 runs on three wheels), so every use of
	/// scriptWheelBR is either guarded or limited to other cars.
	/// </summary>
	Wheel scriptWheelFL;
	Wheel scriptWheelFR;
	Wheel scriptWheelBL;
	Wheel scriptWheelBR;
	
	public float steeringInput = 0;
 	public float motorInput = 0;
 	public float motorTorque = 0;
 	public float motorAccel = 0;
 	public float motorSpeed = 0;
 	public float steeringAngle = 0;
 	
 	public gameTimer gTimer;
	Transform myT;
	Rigidbody myR;
	/// <summary>
	/// Linear and angular speed magnitudes, refreshed each FixedUpdate and read by Update,
	/// OnCollisionEnter and the reset check.
	/// </summary>
	public float myRM, RAM;
	public Transform com_wheelie;
 	
 	int numHits = 0;
 	/// <summary>
 	/// Set once at field initialisation to centre a 256 by 128 box at the bottom of the screen; on
 	/// a 1280 wide screen x is 640 - 128 = 512, so the box spans 512 to 768.
 	/// </summary>
 	int screenWidthHalf = Screen.width/2-128;
 	int screenHeight = Screen.height-128;
	
	public void Awake()
	{
		myT = transform;
		myR = rigidbody;
	    scriptWheelFL = (Wheel) wheelFL.GetComponent(typeof(Wheel));
 		scriptWheelFR = (Wheel) wheelFR.GetComponent(typeof(Wheel));
 		scriptWheelBL = (Wheel) wheelBL.GetComponent(typeof(Wheel));
 		// Only the back right wheel is optional; the other three are used without a check.
 		if (wheelBR) scriptWheelBR = (Wheel) wheelBR.GetComponent(typeof(Wheel));
 		scriptWheelFL.car = this;
 		scriptWheelFR.car = this;
 		scriptWheelBL.car = this;
 		if (scriptWheelBR) scriptWheelBR.car = this;
 	}
 	
 	public void Start()
 	{
		// Trails start with zero lifetime so nothing is drawn until Update grows them while
		// airborne.
		wheelFL_trail.time = 0;
 		wheelFR_trail.time = 0;
 		wheelBL_trail.time = 0;
 		if (wheelBR_trail) wheelBR_trail.time = 0;
 		
 		if (!GameManager.opt_carfxexhaust) {
 			exlight_r.enabled = false;
			exlight_l.enabled = false;
		}
		else {
			exlight_r.enabled = true;
			exlight_l.enabled = true;
		}
		
 		// Nitro lights stay off until Update sees GameManager.nitro above 1.
 		nitrolight_l.active = false;
 		nitrolight_r.active = false;
 		
 		superspinout = GameObject.Find("superspinout");
 		trickmaster = GameObject.Find("trickmaster");
 		collectedError = GameObject.Find("collectedError");
 		rev_mirror = myT.FindChild("Mirror").gameObject;
 		// In "1to21" mode the sequence restarts at bubble 1 and the arrow aims at the object named
 		// "1".
 		if (GameManager.gameMode == "1to21") {
 			GameManager.nextBubble = 1;
 			arrowTarget = GameObject.Find(GameManager.nextBubble.ToString()).transform;
		}
		
		// Overrides the inspector value; FixedUpdate divides speed by it to narrow the steering
		// angle.
		highSpeed = GameManager.opt_highspeed;
		
 		cansuperspin = true;
		superspinout.guiTexture.enabled = false;
		audio_engine.Play();
		
		// Every collider on the car ignores the main camera's collider, so the following camera
		// never collides with the car.
		Collider refCollider = (Collider) Camera.main.gameObject.GetComponent(typeof(Collider));
		var cArray = gameObject.GetComponentsInChildren(typeof(Collider));
		foreach (Collider f in cArray) {
			if (f) {
				Physics.IgnoreCollision(refCollider, f);
			}
		}
 	}
 	
 	/// <summary>
 	/// True only when every wheel reports wheeloff; car choice 5 checks three wheels, matching its
 	/// missing back right wheel.
 	/// </summary>
 	public bool checkWheelsOff() {
		bool allOff = false;
		if (GameManager.car_choice == 5) {
			if (scriptWheelFL.wheeloff && scriptWheelFR.wheeloff && scriptWheelBL.wheeloff) allOff = true; 
		}
		else {
			if (scriptWheelFL.wheeloff && scriptWheelFR.wheeloff && scriptWheelBL.wheeloff && scriptWheelBR.wheeloff) allOff = true;
		}
		
 		return allOff;
 	}
	
	/// <summary>
	/// Shows the "slowmo" overlay while Slowmo is held and the "flip" overlay while Shift is held
	/// in the air. Both branches of each mode check draw the same box, so the game mode does not
	/// change what appears.
	/// </summary>
	public void OnGUI()
 	{
 		if (GameManager.can_start) {
 		
 			GUI.skin = mySkin;
			if (Input.GetButton("Slowmo")) {
	  			if (GameManager.gameMode == "timed" || GameManager.gameMode == "crazy") {
 					GUI.Box (new Rect (screenWidthHalf,screenHeight, 256, 128),"", "slowmo");
				}
				else {
					GUI.Box (new Rect (screenWidthHalf,screenHeight, 256, 128),"", "slowmo");
				}
  			}
			
  			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
  				if (offGround) {
	  				if (GameManager.gameMode == "timed" || GameManager.gameMode == "crazy") {
						GUI.Box (new Rect (screenWidthHalf,screenHeight, 256, 128),"", "flip");
					}
					else {
						GUI.Box (new Rect (screenWidthHalf,screenHeight, 256, 128),"", "flip");
					}
				}
  			}
  			
  		}
  		
 	}
 	
	public void Update ()
 	{
		if (!GameManager.pausing && GameManager.can_start) {
		
			// A jump needs the car on the ground, the 1 s cooldown passed and GameManager.jumping
			// clear. Car choice 8 gets a larger impulse: 60 against 30 normally, 105 against 75
			// with super jump.
			if (Input.GetButton("jump")) if (!GameManager.jumping && Time.fixedTime > nextJump && !offGround) {
				col_onGround = false;
				if (!GameManager.superjumpEnabled) {
					audio_jump.clip = jumpNormal;
					if (GameManager.car_choice == 8) myR.AddForce(Vector3.up*60.0f, ForceMode.Impulse);
					else myR.AddForce(Vector3.up*30.0f, ForceMode.Impulse);
				} else {
					audio_jump.clip = jumpSuper;
					if (GameManager.car_choice == 8) myR.AddForce(Vector3.up*105.0f, ForceMode.Impulse);
					else myR.AddForce(Vector3.up*75.0f, ForceMode.Impulse);
				}
				nextJump = Time.fixedTime + 1;
				if (GameManager.instance.can_sfx())	audio_jump.Play();
				GameManager.jumping = true;
			}
			
			// Allowed on the ground or when nearly stopped in the air (below 2 units per second).
			// The car is lifted 0.65 up and 0.5 along world z, then roll and pitch are zeroed
			// while yaw is kept.
			if (Input.GetButtonDown("reset")) if (!GameManager.resetting && Time.fixedTime > nextReset) {
				if (!offGround || myRM < 2.0f) {
					myT.position += new Vector3(0,0.65f,0.5f);
					// eulerAngles returns a struct, so it is copied, changed and assigned back one
					// axis at a time.
					Vector3 euler = myT.eulerAngles;
					euler.z = 0;
					myT.eulerAngles = euler;
					euler = myT.eulerAngles;
					euler.x = 0;
					myT.eulerAngles = euler;
					nextReset = Time.fixedTime + 1;
					if (GameManager.instance.can_sfx())	audio_reset.Play();
					GameManager.resetting = true;
				}
			}
				
			if (Input.GetButtonDown("mirror")) if (!GameManager.mirroring) if (GameManager.mirrorEnabled) if (Time.fixedTime > nextMirror) {
				// Turns the car 180 degrees about y and drops pitch and roll in the same step.
				myT.eulerAngles = new Vector3(0,myT.eulerAngles.y+180,0);
				nextMirror = Time.fixedTime + 1;
				GameManager.mirroring = true;
				if (GameManager.instance.can_sfx())	audio_pickupMirror.Play();
			}
			
			if (GameManager.opt_nighttime != 0) {
				if (Input.GetButtonDown("Headlights")) {
					// Headlights can only be toggled in night mode; each object is switched with
					// its children.
					if (headlightL) if (headlightL.active) headlightL.SetActiveRecursively(false) ; else headlightL.SetActiveRecursively(true) ;
					if (headlightR) if (headlightR.active) headlightR.SetActiveRecursively(false) ; else headlightR.SetActiveRecursively(true) ;
				}
			}
			
			if (offGround) {
				flyTime += Time.deltaTime;
				// canHT limits a single long flight to one hang-time point.
				if (flyTime > 3.3f) if (canHT) {
					GameManager.hangTime ++;
					if (GameManager.instance.can_sfx())	audio_hangtime.Play();
					canHT = false;
				}
			} else {
				// Braking works only while some wheel touches. Velocity lerps toward zero at rate
				// deltaTime*5, so at 60 fps each frame keeps about 92% of it. Above speed 10 the
				// wheels skid and a yaw impulse scaled by steering, speed and opt_highspeed/45
				// swings the car round.
				if (Input.GetButton("brake")) {
					if (!checkWheelsOff()) {
						myR.velocity = Vector3.Lerp(myR.velocity,Vector3.zero,Time.deltaTime*5);
						var tvolume = myRM;
						if (myRM > 10) {
							scriptWheelBL.skidWheel(true);
							if (scriptWheelBR) scriptWheelBR.skidWheel(true);
							scriptWheelFL.skidWheel(true);
							scriptWheelFR.skidWheel(true);
							myR.AddTorque(Vector3.up*steeringInput*myRM*(GameManager.opt_highspeed/45)*0.33f,ForceMode.VelocityChange);
						}
						AudioSource emitter = audio_brakes;
						// Volume follows speed; the sound starts only above speed 1 and is stopped
						// with its volume zeroed below 1.
						emitter.audio.volume = tvolume; 
						if (!emitter.audio.isPlaying) if (tvolume > 1) if (GameManager.instance.can_sfx())	emitter.audio.Play(); 
						if (tvolume < 1) {
							emitter.audio.Stop(); 
							emitter.audio.volume = 0;
						}
					}
				}
				else if (audio_brakes.audio.isPlaying) {
					audio_brakes.audio.Stop();
					scriptWheelBL.skidWheel(false);
					if (scriptWheelBR) scriptWheelBR.skidWheel(false);
					scriptWheelFL.skidWheel(false);
					scriptWheelFR.skidWheel(false);
				}
				// Landing resets flight time and re-arms the hang-time point.
				flyTime = 0;
				canHT = true;
			}
			
			// While spinning faster than 3.5 in the air, round(RAM*0.5) is added every frame;
			// Mathf.Round sends halves to even, so RAM 5 adds 2 and RAM 7 adds 4.
			if (RAM > 3.5f && cansuperspin && offGround) {
				GameManager.rotScore += (int)Mathf.Round(RAM*0.5f);
				spinner += Time.deltaTime;
				// showSuperSpin clears cansuperspin before its first yield, so the next frame
				// takes the else branch, resets spinner and cannot start a second coroutine.
				if (spinner > 0.8f && cansuperspin) {
					StartCoroutine(showSuperSpin());
				}
			} else spinner = 0;
			
			if (GameManager.nitro > 1) {
				if (nitrolight_l) nitrolight_l.active = true;
				if (nitrolight_r) nitrolight_r.active = true;
			}
			else {
				if (nitrolight_l) nitrolight_l.active = false;
				if (nitrolight_r) nitrolight_r.active = false;
			}
			
			// Exhaust follows motor torque: torque 10 gives particle sizes 1.4 to 1.6, light
			// intensity about 6.7 and range 10. Car choice 1 also blows its particles backward at
			// half the torque.
			if (motorSpeed > 0) {
				exhaust_l.minSize =
				exhaust_r.minSize = motorTorque*0.14f;
				exhaust_l.maxSize = 
				exhaust_r.maxSize = motorTorque*0.16f;
				if (exlight_l.gameObject.active && exlight_r.gameObject.active) {
					exlight_l.intensity =
					exlight_r.intensity = motorTorque/1.5f;
					exlight_l.range =
					exlight_r.range = motorTorque;
				}
				if (GameManager.car_choice == 1) {
					Vector3 lv = exhaust_r.localVelocity;
					lv.z = motorTorque*-0.5f;
					exhaust_r.localVelocity = lv;
					lv = exhaust_l.localVelocity;
					lv.z = motorTorque*-0.5f;
					exhaust_l.localVelocity = lv;
				}
			}
			else {
				// With no forward motor speed, particles shrink to a near-invisible size.
				exhaust_l.minSize =
				exhaust_r.minSize =
				exhaust_l.maxSize =
				exhaust_r.maxSize = 0.001f;
				// The active check covers only the intensity assignment; the range lines after it
				// run regardless.
				if (exlight_l.gameObject.active && exlight_r.gameObject.active) exlight_l.intensity =
				exlight_r.intensity = 0;
				exlight_l.range =
				exlight_r.range = 0;
			}
			
			if (GameManager.gameMode == "Trick") {
				// Shows the trickmaster banner on any frame where the hang-time count rose since
				// the previous frame.
				if (old_hangtime < GameManager.hangTime) {
					StartCoroutine(showTrickmaster());
				}
				old_superspin = GameManager.superSpin;
				old_hangtime = GameManager.hangTime;
			}
			
			// col_onGround is cleared only when all wheels are off and speed exceeds 1, so a
			// stopped car with no wheel touching still counts as grounded and can jump or reset.
			if (checkWheelsOff() && myRM > 1) col_onGround = false; else col_onGround = true;
			if (checkWheelsOff() && !col_onGround) {
				offGround = true;
				wheelTime = 0;
				wheelieTime = 0;
				if (GameManager.opt_carfx) {
					// Trails grow toward a 0.3 s lifetime in the air and fade back to 0 on the
					// ground, only when opt_carfx is on.
					if (wheelBR_trail) wheelBR_trail.time = Mathf.Lerp(wheelBR_trail.time,0.3f,Time.deltaTime*2);
					wheelBL_trail.time = Mathf.Lerp(wheelBL_trail.time,0.3f,Time.deltaTime*2);
					wheelFR_trail.time = Mathf.Lerp(wheelFR_trail.time,0.3f,Time.deltaTime*2);
					wheelFL_trail.time = Mathf.Lerp(wheelFL_trail.time,0.3f,Time.deltaTime*2);
				}
				
				// In speed mode every airborne frame adds the current speed to speedScore; at
				// speed 25 that is 25 points per frame, with the sum truncated to int.
				if (GameManager.gameMode == "speed") {
					if (GameManager.speedoRPM > 10) {
						GameManager.speedScore = (int)(GameManager.speedScore + GameManager.speedoRPM);
						if (!audio_speedTick.isPlaying) audio_speedTick.Play();
					}
				}
				
			} else {
				offGround = false;
				if (GameManager.opt_carfx) {
					if (wheelBR_trail) wheelBR_trail.time = Mathf.Lerp(wheelBR_trail.time,0,Time.deltaTime*2);
					wheelBL_trail.time = Mathf.Lerp(wheelBL_trail.time,0,Time.deltaTime*2);
					wheelFR_trail.time = Mathf.Lerp(wheelFR_trail.time,0,Time.deltaTime*2);
					wheelFL_trail.time = Mathf.Lerp(wheelFL_trail.time,0,Time.deltaTime*2);
				}
			}
			
		}
	}

    /// <summary>
    /// Running as a coroutine lets the trigger wait half a second at the end before clearing
    /// last_trig without stalling the frame.
    /// </summary>
    public IEnumerator OnTriggerEnter(Collider collision) {
		string st = collision.collider.name;
		// The same collider is ignored until last_trig is cleared half a second later, so one
		// pickup cannot score twice on overlapping enters, while a like-named one still scores.
		string id = collision.collider.GetInstanceID().ToString();
		if (GameManager.last_trig != id) {
		GameManager.last_trig = id;
			if (st.IndexOf("sphere_bubble") > -1) {
				// Bubbles must be hit in numbered order by the root object's name. A wrong one
				// shows the error banner and plays the error clip without the can_sfx check; a
				// right one advances the count, and from 22 on no new target is looked up.
				if (collision.collider.transform.root.gameObject.name != GameManager.nextBubble.ToString()) {
					StartCoroutine(showCollectedError());
					audio_bonus.PlayOneShot(bubbleError);
				} else {
					
					GameManager.nextBubble ++;
					if (GameManager.nextBubble < 22) arrowTarget = GameObject.Find(GameManager.nextBubble.ToString()).transform;
					Instantiate(teleport_particle, collision.collider.transform.position, Quaternion.identity);
					// The whole bubble root is removed, not just the collider that was hit.
					Destroy(collision.collider.transform.root.gameObject);
    				
					GameManager.bubbleScore += 1000;
					GameManager.bubbleCount ++;
					if (GameManager.instance.can_sfx())	audio_bonus.PlayOneShot(bubbleCollect);
				}
			}
			// Lanterns score like a 5000 bonus and add to the same counter.
			if (st.IndexOf("Lant") > -1) {
				Instantiate(yellow_particles, myT.position, myT.rotation);
				GameManager.bonScore += 5000;
				GameManager.bon5000 ++;
				Destroy(collision.collider.gameObject);
			}
			if (st.IndexOf("hardarea") > -1) {
				Instantiate(green_particles, myT.position, myT.rotation);
				GameManager.bonScore += 20000;
				GameManager.hardtoreach_num ++;
				GameManager.hardtoreach = true;
				Destroy(collision.collider.gameObject);
			}
			
			if (st.IndexOf("myTeleport") > -1) if (GameManager.teleportEnabled) if (nextTeleport < Time.fixedTime) {
				// "_"[0] is the underscore character. The digits after it name this teleport; the
				// loop draws from 0 to numTeleports - 1 until the index differs, so myTeleport_2
				// among four picks 0, 1 or 3.
				string[] nid = st.Split("_"[0]);
	 			int tid = int.Parse(nid[1]);
	 			while (tid == int.Parse(nid[1])) tid = Random.Range(0,GameManager.numTeleports);
	 			Transform dest = GameObject.Find("myTeleport_"+tid).transform;
	 			// A 5 s cooldown stops the arrival teleport sending the car on again, and speed is
	 			// cut to a tenth.
	 			nextTeleport = Time.fixedTime + 5;
	 			myR.velocity = myR.velocity*0.1f;
	 			myT.position = dest.position;
	 			myT.rotation = dest.rotation;
	 			if (GameManager.instance.can_sfx())	audio_engine.PlayOneShot(teleportAudio);
	 			// SmoothFollow waits for these to jump the camera after the car.
	 			GameManager.teleporting = GameManager.teleportingCam = true;
	 			// Leaving here skips the destroy filter and the clearing of last_trig below, so
	 			// last_trig keeps this teleport until another trigger is entered.
	 			yield break;
			}
			
			// Only the first matching tag in the chain is applied. Point bonuses lower
			// num_bonuses; power-up pickups instead switch a GameManager flag and raise its
			// first-time notice.
			if (st.IndexOf("bonus") > -1) {
				if (st.IndexOf("100p") > -1) {
					Instantiate(green_particles, myT.position, myT.rotation);
					GameManager.bonScore += 100;
					GameManager.bon100 ++;
					GameManager.num_bonuses --;
					if (GameManager.instance.can_sfx()) {
						audio_bonus.clip = bonusGreen;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("500p") > -1) {
					Instantiate(yellow_particles, myT.position, myT.rotation);
					GameManager.bonScore += 500;
					GameManager.bon500 ++;
					GameManager.num_bonuses --;
					if (GameManager.instance.can_sfx())	{
						audio_bonus.clip = bonusYellow;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("5000p") > -1) {
					Instantiate(pink_particles, myT.position, myT.rotation);
					GameManager.bonScore += 5000;
					GameManager.bon5000 ++;
					GameManager.num_bonuses --;
					if (GameManager.instance.can_sfx())	{
						audio_bonus.clip = bonusPink;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("nitro") > -1) {
					Instantiate(blue_particles, myT.position, myT.rotation);
					GameManager.bonScore += 2500;
					GameManager.nitroEnabled = true;
					// Nitro pickup sets the remaining nitro time to 50.
					GameManager.nitroTime = 50;
					if (GameManager.firstNitro) GameManager.showNitro = true;
					if (GameManager.instance.can_sfx())	{
						audio_bonus.clip = pickupNitro;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("teleport") > -1) {
					Instantiate(teleport_particle, myT.position, myT.rotation);
					GameManager.bonScore += 2500;
					GameManager.teleportEnabled = true;
					// The first teleport pickup also asks gTimer to spawn the teleports.
					gTimer.spawnTeleports();
					if (GameManager.firstTeleport) GameManager.showTeleport = true;
					if (GameManager.instance.can_sfx())	{
						audio_bonus.clip = pickupTeleport;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("mirror") > -1) {
					Instantiate(red_particles, myT.position, myT.rotation);
					GameManager.bonScore += 2500;
					GameManager.mirrorEnabled = true;
					if (GameManager.firstMirror) GameManager.showMirror = true;
					if (GameManager.instance.can_sfx()) {
						audio_bonus.clip = pickupMirror;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("jump") > -1) {
					Instantiate(yellow_particles, myT.position, myT.rotation);
					GameManager.bonScore += 2500;
					GameManager.superjumpEnabled = true;
					if (GameManager.firstSuperjump) GameManager.showSuperjump = true;
					if (GameManager.instance.can_sfx())	{
						audio_bonus.clip = pickupSuperjump;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("gravity") > -1) {
					Instantiate(pink_particles, myT.position, myT.rotation);
					GameManager.bonScore += 2500;
					GameManager.gravityEnabled = true;
					if (GameManager.firstGravity) GameManager.showGravity = true;
					if (GameManager.instance.can_sfx()) {
						audio_bonus.clip = pickupGravity;
						audio_bonus.Play();
					}
				}
				else if (st.IndexOf("slider") > -1) {
					Instantiate(blue_particles, myT.position, myT.rotation);
					// Slider tints every trail a light blue at 30% alpha.
					if (wheelBR_trail) wheelBR_trail.renderer.material.SetColor ("_TintColor", new Color(0, 0.7f, 1, 0.3f));
					wheelBL_trail.renderer.material.SetColor ("_TintColor", new Color(0, 0.7f, 1, 0.3f));
					wheelFL_trail.renderer.material.SetColor ("_TintColor", new Color(0, 0.7f, 1, 0.3f));
					wheelFR_trail.renderer.material.SetColor ("_TintColor", new Color(0, 0.7f, 1, 0.3f));
					GameManager.bonScore += 2500;
					GameManager.sliderEnabled = true;
					if (GameManager.firstSlider) GameManager.showSlider = true;
					if (GameManager.instance.can_sfx())	{
						audio_bonus.clip = pickupSlider;
						audio_bonus.Play();
					}
				}
			}
		}
		// Runs even when last_trig matched, so an ordinary trigger object is removed on any enter
		// unless its name holds one of these fragments.
		if (st.IndexOf("Ballre") == -1 &&
			st.IndexOf("padd") == -1 &&
			st.IndexOf("tunnel_t") == -1 &&
			st.IndexOf("myTele") == -1 &&
			st.IndexOf("Lever") == -1 &&
			st.IndexOf("bubble") == -1 &&
			st.IndexOf("pnch") == -1 &&
			st.IndexOf("peg") == -1 &&
			st.IndexOf("camera") == -1) Destroy(collision.collider.gameObject);
		// After half a second the same collider can score again.
		yield return new WaitForSeconds(0.5f);
		GameManager.last_trig = "";
	}
	
	/// <summary>
	/// Skipped while the banner is up, so a second wrong bubble within the 2 s neither shows it nor
	/// costs the 500 points.
	/// </summary>
	public IEnumerator showCollectedError() {
		if (collectedError) {
			if (collectedError.guiTexture.enabled != true) {
				collectedError.guiTexture.enabled = true;
				Instantiate(red_particles, myT.position, myT.rotation);
				GameManager.bubbleScore -= 500;
				yield return new WaitForSeconds(2);
				collectedError.guiTexture.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Shows the trickmaster banner for one second unless it is already visible.
	/// </summary>
	public IEnumerator showTrickmaster() {
		if (trickmaster) {
			if (trickmaster.guiTexture.enabled != true) {
				trickmaster.guiTexture.enabled = true;
				yield return new WaitForSeconds(1);
				trickmaster.guiTexture.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Particles emit for 0.5 s, the banner shows for 1 s, and cansuperspin returns after 2 s. The
	/// guard checks superspinout even in Trick mode, where that banner stays hidden and only
	/// cansuperspin prevents overlap.
	/// </summary>
	public IEnumerator showSuperSpin() {
		if (superspinout.guiTexture.enabled != true) {
			if (GameManager.opt_carfx) ss_particles.emit = true;
			if (GameManager.gameMode == "Trick") {
				trickmaster.guiTexture.enabled = true;
			} else {
				superspinout.guiTexture.enabled = true;
			}
			cansuperspin = false;
			GameManager.superSpin ++;
			if (!audio_spinout.audio.isPlaying) audio_spinout.audio.Play();
			yield return new WaitForSeconds(.5f);
			if (GameManager.opt_carfx) ss_particles.emit = false;
			yield return new WaitForSeconds(0.5f);
			if (GameManager.gameMode == "Trick") {
				trickmaster.guiTexture.enabled = false;
			} else {
				superspinout.guiTexture.enabled = false;
			}
			yield return new WaitForSeconds(1);
			cansuperspin = true;
		}
	}
	
	/// <summary>
	/// Against objects whose root name contains "evel", at most 3 crash sounds play before the else
	/// branch sets a 2 s pause and resets the count; further hits during the pause push it forward.
	/// On the ground the thresholds rise by 5, to 25, 17 and 7.
	/// </summary>
	public void OnCollisionEnter(Collision collision) {
		Transform par = collision.collider.transform;
		if (par.root.name.IndexOf("evel") > -1) {
			if (Time.fixedTime > nextHit && numHits < 3) {
				if (GameManager.instance.can_sfx())	{
					int crOff = 5;
					if (offGround) crOff = 0;
					if (myRM > 20+crOff) {
						playCrash("big");
					}
					else if (myRM > 12+crOff) {
						playCrash("med");
					}
					else if (myRM > 2+crOff) {
						playCrash("sma");
					}
					// Hits only count toward the limit when sound effects are enabled.
					numHits ++;
				}
			}
			else {
				nextHit = Time.fixedTime + 2;
				numHits = 0;
			}
		}
		else {
			// Any other object always plays a small crash.
			if (GameManager.instance.can_sfx())	playCrash("sma");
		}
	}
	
	public void OnCollisionExit(Collision collision) {
		if (collision.collider.transform.root.name.IndexOf("evel") > -1) {
			// Leaving that kind of object marks the car as not touching; Update recomputes the
			// flag next frame.
			col_onGround = false;
		}
	}
	
	/// <summary>
	/// Picks a random tyre clip with pitch between 0.7 and 1.3, only when none is already playing
	/// and the list is not empty.
	/// </summary>
	public void playTyreSound() {
		if (!audio_tyre.isPlaying) {
			if (tyreSounds.Length > 0) {
				int no = Random.Range(0,tyreSounds.Length);
				audio_tyre.clip = tyreSounds[no];
				audio_tyre.pitch = 1+Random.Range(-0.3f,0.3f);
				audio_tyre.Play();
			}
		}
	}
	
	public void playWheelie() {
		if (!audio_wheelie.isPlaying) audio_wheelie.Play();
	}
	
	/// <summary>
	/// Picks a random clip from the set named by the tag; any other tag falls back to the first
	/// small clip. Pitch varies between 0.7 and 1.3.
	/// </summary>
	public void playCrash(string from) {
		int no = 0;
		if (from == "big") {
			// Random.Range with int bounds excludes the upper bound, so any clip of the set can play.
			no = Random.Range(0,crashSoundsBig.Length);
			audio_crash.clip = crashSoundsBig[no];
		}
		else if (from == "med") {
			no = Random.Range(0,crashSoundsMed.Length);
			audio_crash.clip = crashSoundsMed[no];
		}
		else if (from == "sma") {
			no = Random.Range(0,crashSoundsSmall.Length);
			audio_crash.clip = crashSoundsSmall[no];
		}
		else audio_crash.clip = crashSoundsSmall[0];
		audio_crash.pitch = 1+Random.Range(-0.3f,0.3f);
		audio_crash.Play();
	}
	
	/// <summary>
	/// Applies the inspector centre of mass and marks the driven wheels; car choice 5 always drives
	/// the front pair only and leaves the absent back right wheel alone.
	/// </summary>
	public void Main()
	{
		rigidbody.centerOfMass = centerOfMass;
		if (GameManager.car_choice != 5) {
 			if (rearWheelDrive) {
				scriptWheelBL.driven = true;
				scriptWheelBR.driven = true;
			}
			if (frontWheelDrive) {
				scriptWheelFL.driven = true;
	 			scriptWheelFR.driven = true;
 			}
 		} else {
 			scriptWheelFL.driven = true;
 			scriptWheelFR.driven = true;
 			scriptWheelBL.driven = false;
 		}
	}
	
	public void FixedUpdate()
 	{
 		if (!GameManager.pausing) {
 			
 			if (GameManager.gameMode == "1to21") {
 				arrow.transform.LookAt(arrowTarget);
 			}
 			
 			if (GameManager.can_start) {
				myRM = myR.velocity.magnitude;
				GameManager.speedoRPM = myRM;
				RAM = myR.angularVelocity.magnitude;
				
				if (!offGround) {
					
					// Wheelies count only on the ground and below 99. Holding Shift and Up with
					// the brake sound silent slides the centre of mass toward com_wheelie; 0.5 s
					// with both front wheels off scores one and starts a 2 s cooldown.
					if (GameManager.Wheelie < 99) {
						if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
							if (Input.GetKey(KeyCode.UpArrow) && !audio_brakes.audio.isPlaying && Time.fixedTime > nextWheelie) {
								myR.centerOfMass = Vector3.Lerp(myR.centerOfMass,com_wheelie.localPosition,Time.deltaTime*2);
								
								if (scriptWheelFL.wheeloff && scriptWheelFR.wheeloff) {
									wheelieTime += Time.deltaTime;
									if (wheelieTime > 0.5f) {
										GameManager.Wheelie ++;
										wheelieTime = 0;
										nextWheelie = Time.fixedTime + 2;
									}
								} else wheelieTime = 0;
								
							} else {
								// Any break in the input snaps the centre of mass straight back.
								if (myR.centerOfMass != centerOfMass) myR.centerOfMass = centerOfMass;
								wheelieTime = 0;
							}
						} else {
							if (myR.centerOfMass != centerOfMass) myR.centerOfMass = centerOfMass;
							wheelieTime = 0;
						}
					}
					
				} else {
					
					// In the air, Shift turns the arrows into pitch and yaw-with-roll torques;
					// without Shift they push the car. Sideways pushes follow the car when
					// camMAIN.cam is 2 and the camera otherwise, and the slider pickup raises the
					// forces from 40 to 60 and 50 to 100.
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
						if (Input.GetKey(KeyCode.UpArrow)) myR.AddRelativeTorque(Vector3.right*25.0f); 
						if (Input.GetKey(KeyCode.DownArrow)) myR.AddRelativeTorque(Vector3.left*25.0f); 
						if (Input.GetKey(KeyCode.LeftArrow)) {
							myR.AddRelativeTorque(Vector3.forward*10.0f);
							myR.AddRelativeTorque(Vector3.down*25.0f);
						}
						if (Input.GetKey(KeyCode.RightArrow)) {
							myR.AddRelativeTorque(Vector3.back*10.0f);
							myR.AddRelativeTorque(Vector3.up*25.0f);
						}
					} else {
						if (Input.GetKey(KeyCode.UpArrow)) if (GameManager.sliderEnabled) myR.AddForce(myT.forward*60.0f); else myR.AddForce(myT.forward*40.0f);
						if (Input.GetKey(KeyCode.DownArrow)) if (GameManager.sliderEnabled) myR.AddForce(myT.forward*-60.0f); else myR.AddForce(myT.forward*-40.0f);
						if (Input.GetKey(KeyCode.LeftArrow)) {
							if (camMAIN.cam == 2) if (GameManager.sliderEnabled) myR.AddForce(myT.right*-100.0f); else myR.AddForce(myT.right*-50.0f);
							else if (GameManager.sliderEnabled) myR.AddForce(Camera.main.transform.right*-100.0f); else myR.AddForce(Camera.main.transform.right*-50.0f);
						}
						if (Input.GetKey(KeyCode.RightArrow)) {
							if (camMAIN.cam == 2) if (GameManager.sliderEnabled) myR.AddForce(myT.right*100.0f); else myR.AddForce(myT.right*50.0f);
							else if (GameManager.sliderEnabled) myR.AddForce(Camera.main.transform.right*100.0f); else myR.AddForce(Camera.main.transform.right*50.0f);
						}
					}
				}
				
				motorInput = Input.GetAxis("Vertical");
				
				
				// Steering eases toward the raw axis at opt_sensitivity*deltaTime and back to zero
				// at opt_gravity*deltaTime; with sensitivity 3 and a 0.02 s step the first frame
				// moves it 0.06 of the way.
				if (Input.GetButton("Horizontal") || Input.GetAxisRaw("Horizontal") != 0) steeringInput = Mathf.Lerp(steeringInput,Input.GetAxisRaw("Horizontal"),GameManager.opt_sensitivity*Time.deltaTime);
				else steeringInput = Mathf.Lerp(steeringInput,0.0f,GameManager.opt_gravity*Time.deltaTime); 
				
				float fly = 0;
				if (offGround) fly = 1;
				// Pitch targets |input|*1.5 + 0.5, plus 1 in the air, clamped to 0.1..2.2: idle
				// 0.5, full throttle 2.0, airborne full throttle 2.2. Volume targets |input| + fly
				// - 0.4 clamped to 0.2..0.75.
				audio_engine.audio.pitch = Mathf.Lerp(audio_engine.audio.pitch,Mathf.Clamp(Mathf.Abs(motorInput*1.5f)+0.5f+fly,0.1f,2.2f),Time.deltaTime*2);
				audio_engine.audio.volume = Mathf.Lerp(audio_engine.audio.volume,Mathf.Clamp(Mathf.Abs(motorInput)+fly-0.4f,0.2f,0.75f),Time.deltaTime*2);
				
			} else {
				// Before the start the car is held still.
				myR.Sleep();
				myR.velocity = Vector3.zero;
			}
			
			if (frontWheelSteering) {
				// steeringAngle*0.011111 is about angle/90. At 45 degrees with full left input the
				// factor is 0.5, giving direction (-0.5, 0, 0.5), a 45 degree turn. steeringAngle
				// is updated further down, so this uses the previous step's value.
				float _max = steeringAngle*0.011111f;
				wheelFL.localRotation = wheelFR.localRotation = Quaternion.LookRotation(new Vector3(steeringInput*_max,0,1.0f-Mathf.Abs(steeringInput*_max)));	
			}	
			
			// Torque falls from maxTorque/30 to minTorque/30 as motorSpeed nears maxMotorSpeed and
			// scales with throttle: max 300, min 150, half speed, full input gives 7.5. The floor
			// of 1 keeps the divisions below and in AddForceOnMotor away from zero.
			motorTorque = Mathf.Clamp(Mathf.Lerp(maxTorque*0.033333f, minTorque*0.033333f, motorSpeed/maxMotorSpeed)*Mathf.Abs(motorInput),1,1000);
	 		// Acceleration falls linearly to zero at maxMotorSpeed.
	 		motorAccel = Mathf.Lerp(maxAcceleration, 0, motorSpeed/maxMotorSpeed);
	 		
	 		// The steering angle narrows from max to min as speed approaches highSpeed.
	 		steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, myRM / highSpeed);
	 		
	 		motorSpeed += (motorInput*motorAccel/motorMass)*Time.deltaTime;
			// Wheels receive the speed before drag is applied this step.
			if (GameManager.car_choice == 5) {
				scriptWheelFL.speed = scriptWheelFR.speed = scriptWheelBL.speed = motorSpeed;
			}	
			else {
				scriptWheelFL.speed = scriptWheelFR.speed = scriptWheelBL.speed = scriptWheelBR.speed = motorSpeed; 
			}
			
	 		// Drag removes motorSpeed*motorDrag/motorTorque per second, so with little throttle,
	 		// and hence low torque, the motor slows faster.
	 		motorSpeed += (-motorSpeed * motorDrag / motorTorque)*Time.deltaTime;
	 		
 		} else {
			myR.Sleep();
			myR.velocity = Vector3.zero;
 		}
 		
 	}
 	
	/// <summary>
	/// Turns an outside force into a motor speed change by dividing by the current torque, so the
	/// same force changes speed less under high torque.
	/// </summary>
	public void AddForceOnMotor(float force) 
 	{ 
 		motorSpeed += force / motorTorque; 
 	} 
	
}

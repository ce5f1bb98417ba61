using UnityEngine;

/// <summary>
/// The level's game state, shared through static fields: the options, the game mode, the start and
/// pause state, the scores and the power-ups. One GameManager stands in the level.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager instance;
	
	public static bool opt_carfx = true, opt_carfxexhaust = true, opt_gamebonus = true, opt_sfx = true;
	public static bool opt_motionblur = true, opt_motionblurscale = true, opt_camerarotdampening = true;
	public static int opt_nighttime = 0, opt_def_camera = 1;
	public static float opt_highspeed = 45, opt_sensitivity = 3, opt_gravity = 3;
	
	public static string gameMode = "crazy";
	public static int car_choice = 1;
	
	public static bool can_start, pausing, jumping, resetting, mirroring, teleporting, teleportingCam;
	public static string last_trig = "";
	
	public static int rotScore, bonScore, bon100, bon500, bon5000, hangTime, superSpin, Wheelie, speedScore;
	public static int bubbleScore, bubbleCount, nextBubble, num_bonuses, hardtoreach_num, outofarena_num;
	public static float speedoRPM, gameTimer;
	public static bool hardtoreach;
	
	public static bool superjumpEnabled, mirrorEnabled, teleportEnabled, sliderEnabled, gravityEnabled, nitroEnabled;
	public static int numTeleports;
	public static float nitroTime, nitro = 1;
	public static bool firstNitro = true, firstTeleport = true, firstMirror = true, firstSuperjump = true, firstGravity = true, firstSlider = true;
	public static bool showNitro, showTeleport, showMirror, showSuperjump, showGravity, showSlider;
	
	// The menu's clips, played by name on this object's AudioSource.
	public AudioClip[] menuSounds;
	
	public void Awake() {
		instance = this;
	}
	
	public void Start() {
		num_bonuses = GameObject.FindGameObjectsWithTag("bonus").Length;
	}
	
	public bool can_sfx() {
		return opt_sfx;
	}
	
	public void playMenuSound(string soundName) {
		if (can_sfx()) foreach (AudioClip clip in menuSounds) if (clip.name == soundName) audio.PlayOneShot(clip);
	}
	
	public void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) pausing = !pausing;
		// Jump, reset and mirror are taken once per press: releasing the button clears the latch.
		if (Input.GetButtonUp("jump")) jumping = false;
		if (Input.GetButtonUp("reset")) resetting = false;
		if (Input.GetButtonUp("mirror")) mirroring = false;
		// Held nitro doubles the driven wheels' push; a full tank of 50 lasts five seconds.
		if (Input.GetButton("nitro") && nitroEnabled && nitroTime > 0 && !pausing) {
			nitro = 2;
			nitroTime -= Time.deltaTime*10;
		}
		else nitro = 1;
	}
}

// One short test a job of the game, played through the example's level and the stand-in's frames,
// then the rules those jobs rest on. The game keeps its state in statics, so tests run one at a time.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test builds a Level from key=value settings, drives it through Step with a string of
/// inputs and events, and then checks several things: the car, the follow camera, the statics on
/// GameManager, the calls recorded in GUI.drawn, and the text that Step returns. Most tests start
/// through Play. Play passes the start signal, so the car can already move. The returned text is
/// searched for markers such as "sound", "on", "off", "destroyed" and "shown". Several asserts
/// expect exact GameManager counts, such as one wheelie or two 100-point pickups, so each test
/// reads those counters right after its own steps.
/// </summary>
public class JobTests
{
	// Builds the level and runs it a little past the start signal (one second).
	static Level Play(params string[] settings)
	{
		Level level = new Level(settings);
		// Tests that call new Level directly skip this step, so they still see the car held before
		// the signal.
		level.Step("x55");
		return level;
	}

	/// <summary>
	/// Read by the tests on travel distance, reset height and teleport landing.
	/// </summary>
	static Vector3 Position(Level level) => level.car.transform.position;

	/// <summary>
	/// Both car choices must pass the same thresholds.
	/// </summary>
	[Theory]
	[InlineData("car_choice=1")]
	[InlineData("car_choice=5")]
	public void Throttle_and_steering_drive_and_turn_the_car(string car)
	{
		Level level = Play(car);
		// Throttle alone must carry the car past z = 2 and raise the engine pitch above 1.2.
		level.Step("Vertical=1 x50");
		Assert.True(Position(level).z > 2);
		Assert.True(level.car.audio_engine.pitch > 1.2f);
		// Adding steering must swing the heading from 0 into the 10 to 180 degree range.
		level.Step("Vertical=1 Horizontal=1 x30");
		Assert.InRange(level.car.transform.eulerAngles.y, 10, 180);
	}

	[Fact]
	public void Brake_slows_the_car_and_skids_and_yaws_it_above_speed_10()
	{
		Level level = Play();
		level.Step("Vertical=1 x100");
		// Speed and heading are sampled after the run-up so the braking step has values to be
		// compared against.
		float speed = level.car.myRM, yaw = level.car.transform.eulerAngles.y;
		string heard = level.Step("brake Horizontal=1 x10");
		Assert.True(level.car.myRM < speed);
		// A precision of 1 means the heading must differ at the first decimal place.
		Assert.NotEqual(yaw, level.car.transform.eulerAngles.y, 1);
		Assert.Contains("sound audio_tyre:tyreSounds", heard);
		Assert.Contains("sound audio_brakes:", heard);
	}

	[Fact]
	public void Jump_takes_one_press_and_only_with_a_wheel_down()
	{
		Level level = Play();
		// Splitting on "audio_jump" and skipping the first piece leaves one piece per occurrence,
		// so a held jump over 120 steps must sound exactly once.
		Assert.Single(level.Step("jump x120").Split("audio_jump").Skip(1));
		// The empty step releases the input so the next press counts as new.
		level.Step("");
		Assert.Contains("audio_jump", level.Step("jump"));
		// Ten steps after that jump the car is still in the air, so the next press must be silent.
		level.Step("x10");
		Assert.DoesNotContain("audio_jump", level.Step("jump"));
	}

	/// <summary>
	/// Upward speed after the jump: 7.5 plain, 18.75 (2.5 times) with the pickup, and 15 (twice)
	/// for car_choice 8, checked to two decimals.
	/// </summary>
	[Theory]
	[InlineData("car_choice=1", "", 7.5f)]
	[InlineData("car_choice=1", "enter bonus_jump", 18.75f)]
	[InlineData("car_choice=8", "", 15)]
	public void Jump_is_stronger_after_the_jump_pickup_and_for_car_choice_8(string car, string pickup, float up)
	{
		Level level = Play(car);
		level.Step(pickup);
		level.Step("jump");
		Assert.Equal(up, level.car.rigidbody.velocity.y, 2);
	}

	[Fact]
	public void Reset_levels_the_car_keeping_heading_but_not_in_the_air_above_speed_2()
	{
		Level level = Play();
		// The car is tilted by 30 and 40 degrees at heading 90, so reset has to remove the tilt
		// and keep the 90.
		level.car.transform.eulerAngles = new Vector3(30, 90, 40);
		level.Step("reset");
		Assert.True(level.car.transform.up == Vector3.up);
		Assert.InRange(level.car.transform.eulerAngles.y, 85, 95);
		// Reset also puts the car at a height of 0.65.
		Assert.Equal(0.65f, Position(level).y, 2);
		level.Step("x60");
		level.Step("jump");
		level.Step("x5");
		// The car is airborne from the jump, so reset plays no sound.
		Assert.DoesNotContain("audio_reset", level.Step("reset"));
	}

	[Fact]
	public void Mirror_turns_the_car_round_only_after_the_mirror_pickup()
	{
		Level level = Play();
		level.Step("mirror");
		// Before the pickup, mirror leaves the heading at 0.
		Assert.Equal(0, level.car.transform.eulerAngles.y, 1);
		level.Step("enter bonus_mirror");
		level.Step("mirror");
		Assert.Equal(180, level.car.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void Headlights_toggle_only_at_night()
	{
		Level day = Play();
		// By day the toggle is ignored and headlightL stays active.
		day.Step("Headlights");
		Assert.True(day.car.headlightL.active);
		Level night = Play("opt_nighttime=1");
		Assert.Contains("off headlightL", night.Step("Headlights"));
		// The empty step releases the key so the second press toggles again, this time reported on
		// headlightR.
		night.Step("");
		Assert.Contains("on headlightR", night.Step("Headlights"));
	}

	[Theory]
	[InlineData("", 2)]
	[InlineData("enter bonus_slider", 3)]
	public void Arrows_push_the_car_in_the_air_harder_after_the_slider_pickup(string pickup, float push)
	{
		Level level = Play();
		level.Step(pickup);
		level.Step("jump");
		level.Step("x5");
		// Ten steps of UpArrow in the air must leave a forward speed of 2, or 3 after the slider
		// pickup, to one decimal.
		level.Step("UpArrow x10");
		Assert.Equal(push, level.car.rigidbody.velocity.z, 1);
	}

	[Fact]
	public void Shift_and_arrows_flip_the_car_in_the_air_with_the_hint_box()
	{
		Level level = Play();
		level.Step("jump");
		level.Step("x5");
		level.Step("LeftShift UpArrow x20");
		Assert.True(level.car.rigidbody.angularVelocity.magnitude > 2);
		// GUI.drawn records each drawn control, so joining it lets one Contains find the flip hint
		// box.
		Assert.Contains("Box flip", string.Join(";", GUI.drawn));
	}

	[Fact]
	public void Shift_up_on_the_ground_counts_wheelies()
	{
		Level level = Play();
		// Shift with up held on the ground for 80 steps counts as exactly one wheelie.
		string heard = level.Step("LeftShift UpArrow x80");
		Assert.Equal(1, GameManager.Wheelie);
		Assert.Contains("sound audio_wheelie", heard);
	}

	[Theory]
	[InlineData("gameMode=crazy", "superspinout")]
	[InlineData("gameMode=Trick", "trickmaster")]
	public void Long_flights_count_hang_time_and_fast_spins_a_super_spin(string mode, string hint)
	{
		Level level = Play(mode);
		level.Step("enter bonus_jump");
		level.Step("Vertical=1 x30");
		level.Step("jump");
		// ToList makes all 200 steps run even after the hint appears, so the counters below see
		// the whole flight and landing.
		bool shown = Enumerable.Range(0, 200).Select(_ => level.Step("LeftShift RightArrow")).ToList().Any(s => s.Contains("shown " + hint));
		Assert.True(shown);
		Assert.Equal(1, GameManager.hangTime);
		Assert.Equal(1, GameManager.superSpin);
		Assert.True(GameManager.rotScore > 0);
	}

	[Fact]
	public void Speed_in_the_air_adds_to_the_speed_score()
	{
		Level level = Play("gameMode=speed");
		level.Step("Vertical=1 x80");
		// Speed on the ground adds nothing to the score.
		Assert.Equal(0, GameManager.speedScore);
		level.Step("jump");
		level.Step("x20");
		Assert.True(GameManager.speedScore > 100);
	}

	[Fact]
	public void Pickups_score_and_set_their_flags()
	{
		Level level = Play();
		foreach (string name in new[] { "bonus_100p", "bonus_500p", "bonus_5000p", "bonus_nitro", "bonus_teleport", "bonus_mirror", "bonus_jump", "bonus_gravity", "bonus_slider", "Lant", "hardarea_1", "hardarea_2" })
			Assert.Contains("destroyed " + name, level.Step("enter " + name + " x30"));
		Assert.Equal(65600, GameManager.bonScore);
		// The tuple compares five counters at once, so a failure shows them all together.
		Assert.Equal((1, 1, 2, 2, 0), (GameManager.bon100, GameManager.bon500, GameManager.bon5000, GameManager.hardtoreach_num, GameManager.num_bonuses));
		Assert.True(GameManager.nitroEnabled && GameManager.teleportEnabled && GameManager.mirrorEnabled && GameManager.superjumpEnabled && GameManager.gravityEnabled && GameManager.sliderEnabled);
	}

	[Fact]
	public void A_trigger_counts_once_per_half_second_and_only_kept_names_stay()
	{
		Level level = Play();
		// Two entries within one step count as a single pickup.
		level.Step("enter bonus_100p enter bonus_100p");
		Assert.Equal(1, GameManager.bon100);
		level.Step("enter bonus_100p");
		// A later step counts again, giving two pickups and 200 points.
		Assert.Equal((2, 200, 1), (GameManager.bon100, GameManager.bonScore, GameManager.num_bonuses));
		// Some names are never destroyed, even after 30 steps, while rock is.
		Assert.DoesNotContain("destroyed", level.Step("enter padd_1 x30"));
		Assert.Contains("destroyed rock", level.Step("enter rock"));
	}

	[Fact]
	public void Nitro_boosts_the_car_and_lights_up_until_its_time_is_spent()
	{
		// A run without the pickup gives the baseline speed for the same inputs.
		Level plain = Play();
		plain.Step("nitro Vertical=1 x50");
		float speed = plain.car.myRM;
		Level level = Play();
		level.Step("enter bonus_nitro");
		Assert.Contains("on nitrolight_l", level.Step("nitro Vertical=1 x50"));
		Assert.True(level.car.myRM > speed + 1);
		// After 250 more steps the nitro time is spent and its light goes off.
		Assert.Contains("off nitrolight_l", level.Step("nitro Vertical=1 x250"));
	}

	[Fact]
	public void Bubbles_count_in_order_and_a_wrong_one_costs_500_once_per_2_seconds()
	{
		Level level = Play("gameMode=1to21");
		Transform arrow = level.car.arrow.transform;
		Assert.Contains("destroyed 1", level.Step("enter 1"));
		// A dot product above 0.99 keeps the arrow within about 8 degrees of bubble 2.
		Assert.True(Vector3.Dot(arrow.forward, (GameObject.Find("2").transform.position - arrow.position).normalized) > 0.99f);
		Assert.Equal((2, 1000), (GameManager.nextBubble, GameManager.bubbleScore));
		level.Step("x30");
		// Entering 5 while 2 is next is out of order and shows the error.
		Assert.Contains("shown collectedError", level.Step("enter 5"));
		level.Step("x30");
		level.Step("enter 6 x80");
		// The wrong bubble 5 cost 500, leaving 500 of the 1000. Bubble 6 came within the
		// two-second window, so it cost nothing.
		Assert.Equal(500, GameManager.bubbleScore);
		level.Step("enter 7");
		// Bubble 7 comes after the 80 steps, so it costs another 500, leaving 0; the next bubble
		// stays 2.
		Assert.Equal((2, 0), (GameManager.nextBubble, GameManager.bubbleScore));
	}

	[Fact]
	public void A_teleport_moves_the_car_to_another_and_the_camera_after_it()
	{
		Level level = Play();
		// Taking the teleport pickup turns on the myTeleport_2 marker.
		Assert.Contains("on myTeleport_2", level.Step("enter bonus_teleport x30"));
		level.Step("enter myTeleport_0");
		Vector3 spot = Position(level);
		// The car must land within 1 unit of myTeleport_1 or myTeleport_2, never back at
		// myTeleport_0.
		Assert.Contains(new[] { "myTeleport_1", "myTeleport_2" }, name => (GameObject.Find(name).transform.position - spot).magnitude < 1);
		Assert.True((level.follow.transform.position - spot).magnitude < 6);
	}

	[Fact]
	public void Crash_sounds_follow_impact_speed_with_lower_thresholds_in_the_air()
	{
		Level level = Play();
		// myRM is set directly so the impact speed is known before the hit.
		level.car.myRM = 22;
		Assert.Contains("sound audio_crash:crashSoundsMed", level.Step("hit Level"));
		Assert.Contains("sound audio_crash:crashSoundsSmall", level.Step("hit rock"));
		level.Step("jump");
		level.Step("x5");
		level.car.myRM = 22;
		// The same 22 in the air crosses the big-crash threshold, while on the ground it gave only
		// a medium sound.
		Assert.Contains("sound audio_crash:crashSoundsBig", level.Step("hit Level"));
	}

	[Fact]
	public void At_most_3_crash_sounds_play_a_burst_and_any_clip_of_a_set()
	{
		Level level = Play();
		// myRM is reset to 10 before each of the five hits, yet only three play a sound.
		Assert.Equal(3, Enumerable.Range(0, 5).Count(_ => { level.car.myRM = 10; return level.Step("hit Level").Contains("audio_crash"); }));
		// After 101 quiet steps the limit no longer holds back the next crash sound.
		level.Step("x101");
		level.car.myRM = 10;
		Assert.Contains("audio_crash", level.Step("hit Level"));
		// Fifty random picks from the big set must land on three different clips.
		Assert.Equal(3, Enumerable.Range(0, 50).Select(_ => { level.car.playCrash("big"); return level.car.audio_crash.clip; }).Distinct().Count());
	}

	[Fact]
	public void Exhaust_lights_and_trails_follow_the_car()
	{
		Level level = Play();
		level.Step("Vertical=1 x20");
		// Exhaust size follows torque times 0.16 and light intensity follows torque divided by
		// 1.5, so a torque of 30 gives 4.8 and 20.
		Assert.Equal(level.car.motorTorque*0.16f, level.car.exhaust_l.maxSize, 3);
		Assert.Equal(level.car.motorTorque/1.5f, level.car.exlight_r.intensity, 3);
		level.Step("jump");
		level.Step("x30");
		// Wheel trails lengthen while the car flies.
		Assert.True(level.car.wheelFL_trail.time > 0.1f);
		level.Step("Slowmo");
		Assert.Contains("Box slowmo", string.Join(";", GUI.drawn));
	}

	[Fact]
	public void The_HUD_shows_score_timer_and_the_trick_panel()
	{
		Level level = Play("gameMode=timed", "width=800");
		level.Step("enter bonus_100p");
		string gui = string.Join(";", GUI.drawn);
		// The score is zero-padded to eight digits, so 100 reads "00000100".
		Assert.Contains("\"00000100\"", gui);
		Assert.Contains("\"0/2\"", gui);
		GameManager.gameTimer = 10.5f;
		level.Step("x30");
		// With under ten seconds left, the timer is drawn in red at this rect on an 800-pixel-wide
		// screen.
		Assert.Contains("\"9.9 sec\" [362,53 100x20] RGBA(1, 0, 0, 1)", string.Join(";", GUI.drawn));
		GameManager.gameTimer = -3;
		level.Step("");
		Assert.Contains("\"0.0 sec\"", string.Join(";", GUI.drawn));
		// A negative clock shows 0.0 and is set back to 0.
		Assert.Equal(0, GameManager.gameTimer);
	}

	[Theory]
	[InlineData(9, "\"09\"")]
	[InlineData(10, "\"DONE\"")]
	public void The_Trick_panel_shows_hang_times_up_to_10_scaled_below_1024_px(int hangTimes, string shown)
	{
		Level level = Play("gameMode=Trick", "width=800");
		GameManager.hangTime = hangTimes;
		level.Step("");
		string gui = string.Join(";", GUI.drawn);
		// On an 800-pixel screen the trick panel texture starts at x = 300.
		Assert.Contains("Texture guiTrickMaster \"\" [300,", gui);
		// Only the text after the "20" label is searched, so the hang-time value must be drawn
		// after it.
		Assert.Contains(shown + " [", gui.Substring(gui.IndexOf("\"20\"")));
	}

	[Fact]
	public void The_start_signal_releases_the_car_and_the_clock_runs_down_but_not_while_paused()
	{
		// The level is built without Play, so the start signal is still ahead.
		Level level = new Level("gameMode=timed");
		level.Step("Vertical=1 x45");
		// At 45 steps the car hasn't moved and the clock still reads 120.
		Assert.Equal((0, 120), (Position(level).z, GameManager.gameTimer));
		level.Step("Vertical=1 x50");
		Assert.True(Position(level).z > 0.5f && GameManager.gameTimer < 120);
		level.Step("Escape");
		float clock = GameManager.gameTimer;
		level.Step("x50");
		// While paused the clock stays frozen.
		Assert.Equal(clock, GameManager.gameTimer);
	}

	[Fact]
	public void Pause_holds_everything_and_hides_the_HUD()
	{
		Level level = Play();
		level.Step("Vertical=1 x50");
		level.Step("Escape");
		Vector3 car = Position(level), view = level.follow.transform.position;
		level.Step("Vertical=1 jump x30");
		// Car and camera positions must both be unchanged by the inputs given during the pause.
		Assert.Equal((car, view), (Position(level), level.follow.transform.position));
		Assert.DoesNotContain("interface_values", string.Join(";", GUI.drawn));
		level.Step("Escape");
		level.Step("Vertical=1 x10");
		// Once unpaused, the same throttle moves the car again.
		Assert.NotEqual(car, Position(level));
	}

	[Fact]
	public void The_camera_switches_views_follows_and_widens_with_speed()
	{
		Level level = Play();
		level.Step("2");
		// The switch sound arrives in the step after the key press.
		Assert.Contains("sound GameManager:Switch", level.Step(""));
		Assert.Equal(2, level.follow.cam);
		level.Step("joystick_button_4");
		Assert.Equal(3, level.follow.cam);
		level.Step("Camera_Top_Down");
		level.Step("1");
		level.Step("Vertical=1 x100");
		Assert.Equal(1, level.follow.cam);
		// At speed the field of view widens past 75 and motion blur rises above 0.2.
		Assert.True(Camera.main.fieldOfView > 75 && level.follow.myMotionBlur.blurAmount > 0.2f);
		Assert.True((level.follow.transform.position - Position(level)).magnitude < 8);
		float height = level.follow.transform.position.y;
		level.Step("hit Level camera x10");
		// A camera hit lifts the view by more than 0.2.
		Assert.True(level.follow.transform.position.y > height + 0.2f);
	}

	[Theory]
	[InlineData("gameMode=crazy", "icon Bonus5000p.png")]
	[InlineData("gameMode=1to21", "icon add.png")]
	public void The_waypoint_markers_draw_their_icons(string mode, string icon)
	{
		// Gizmos are drawn on a fresh level, and the icon depends on the game mode.
		Assert.Contains(icon, new Level(mode).Step("gizmos"));
	}
}

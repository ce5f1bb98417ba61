/*
 * Draws the in-game HUD with the immediate-mode GUI, reading every shown value from static
 * GameManager state each frame. Start picks the top-bar texture, counts objects tagged "hardarea"
 * and works out a scale factor for screens narrower than 1024 pixels. OnGUI draws the top bar at
 * native size first, then applies the scale matrix and draws one panel for the current game mode,
 * anchored to the bottom-right corner.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class Scoring : MonoBehaviour
{
	public GUISkin mySkin;

	private Matrix4x4 tMatrix;

	private Matrix4x4 tMatrixNormal;

	/// <summary>
	/// Scale factor for the bottom panel; it stays 1 unless the screen is narrower than 1024
	/// pixels.
	/// </summary>
	private float dX = 1f;

	public Texture2D guiTOPon;

	public Texture2D guiTOPoff;

	private Texture2D guiTOP;

	private int htr_num;

	public Texture2D guiTrickMaster;

	public Texture2D guiAirSpeed;

	public Texture2D guiBonusRoundup;

	public Texture2D guiBubbleBonus;

	/// <summary>
	/// These values are read from Screen when the component is constructed, and Start does not
	/// refresh them.
	/// </summary>
	private int screenWidth = Screen.width;

	private int screenWidthHalf = Screen.width / 2;

	private int screenHeight = Screen.height;

	private int screenHeightHalf = Screen.height / 2;

	private int screenHeightDX;

	private int screenWidthDX;

	public void Start()
	{
		// The bonus variant of the bar appears only when the bonus option is on and the mode is
		// neither "speed" nor "1to21".
		if (!GameManager.opt_gamebonus || GameManager.gameMode == "speed" || GameManager.gameMode == "1to21")
		{
			guiTOP = guiTOPoff;
		}
		else
		{
			guiTOP = guiTOPon;
		}
		// Total number of hard-to-reach areas, shown as the denominator next to the count found so
		// far.
		htr_num = GameObject.FindGameObjectsWithTag("hardarea").Length;
		if (Screen.width < 1024)
		{
			// Example: an 800-pixel-wide screen gives dX = 800 / 1024 = 0.78125, so the panel is
			// shrunk by that factor on both axes.
			dX = Screen.width / 1024f;
			tMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(dX, dX, 1f));
		}
		// Screen size in the scaled coordinate space, so that after GUI.matrix scales by dX,
		// subtracting panel sizes still lands on the real edge; 800x600 gives 1024x768, and a
		// 640-wide panel at x 384 ends at 800 real pixels.
		screenWidthDX = (int)(Screen.width / dX);
		screenHeightDX = (int)(Screen.height / dX);
	}

	public void OnGUI()
	{
		GUI.skin = mySkin;
		if (!GameManager.pausing)
		{
			GUI.DrawTexture(new Rect(screenWidthHalf - 320, 2f, 640f, 128f), guiTOP);
			GUI.BeginGroup(new Rect(screenWidthHalf - 320, 2f, 640f, 128f));
			// Comparing against guiTOPon reuses Start's choice, so the bonus counters appear only
			// on the bonus version of the bar.
			if (guiTOP == guiTOPon)
			{
				GUI.Label(new Rect(202f, 10f, 30f, 20f), GameManager.bon5000.ToString(), "interface_values");
				GUI.Label(new Rect(142f, 10f, 30f, 20f), GameManager.bon500.ToString(), "interface_values");
				GUI.Label(new Rect(82f, 10f, 30f, 20f), GameManager.bon100.ToString(), "interface_values");
			}
			GUI.Label(new Rect(396f, 5f, 60f, 20f), GameManager.hangTime.ToString(), "interface_values_less");
			GUI.Label(new Rect(454f, 5f, 60f, 20f), GameManager.superSpin.ToString(), "interface_values_less");
			GUI.Label(new Rect(509f, 5f, 60f, 20f), GameManager.Wheelie.ToString(), "interface_values_less");
			// The score is padded to eight digits with leading zeros, so 1234 is shown as
			// "00001234".
			GUI.Label(new Rect(240f, 16f, 160f, 20f), (GameManager.rotScore + GameManager.bonScore).ToString().PadLeft(8, '0'), "interface_values_big");
			if (GameManager.gameMode == "timed")
			{
				if (GameManager.gameTimer < 10)
				{
					// Red applies only to the timer label below, because the color is set back to
					// white right after it.
					GUI.color = Color.red;
				}
				// The clamped value is written back into GameManager, so in timed mode the shared
				// timer stays between 0 and 10000.
				GameManager.gameTimer = Mathf.Clamp(GameManager.gameTimer, 0, 10000f);
			}
			GUI.Label(new Rect(282f, 51f, 100f, 20f), GameManager.gameTimer.ToString("0.0") + " sec", "interface_values_left");
			GUI.color = Color.white;
			GUI.Label(new Rect(182f, 42f, 60f, 20f), GameManager.hardtoreach_num.ToString() + "/" + htr_num, "interface_values");
			GUI.Label(new Rect(400f, 42f, 60f, 20f), GameManager.outofarena_num.ToString(), "interface_values");
            GUI.EndGroup();
			if (dX < 1f)
			{
				// The matrix is set after EndGroup, so only the bottom panel is scaled and the top
				// bar stays at native size.
				GUI.matrix = tMatrix;
			}
			if (GameManager.gameMode == "Trick")
			{
				GUI.DrawTexture(new Rect(screenWidthDX - 640, screenHeightDX - 128, 640f, 128f), guiTrickMaster);
				GUI.BeginGroup(new Rect(screenWidthDX - 525, screenHeightDX - 130, 324f, 100f));
				// Each trick counter shows two-digit progress toward its goal (20 spins, 10 hang
				// times, 10 wheelies), with 7 shown as "07", and switches to DONE once the goal is
				// reached.
				if (GameManager.superSpin < 20)
				{
					GUI.Label(new Rect(153f, 10f, 50f, 90f), GameManager.superSpin.ToString().PadLeft(2, '0'), "interface_values_big");
					GUI.Label(new Rect(157f, 40f, 50f, 90f), "20", "interface_values");
				}
				else
				{
					GUI.Label(new Rect(149f, 35f, 60f, 90f), "DONE", "interface_values_small");
				}
				if (GameManager.hangTime < 10)
				{
					GUI.Label(new Rect(217f, 10f, 50f, 90f), GameManager.hangTime.ToString().PadLeft(2, '0'), "interface_values_big");
					GUI.Label(new Rect(221f, 40f, 50f, 90f), "10", "interface_values");
				}
				else
				{
					GUI.Label(new Rect(213f, 35f, 60f, 90f), "DONE", "interface_values_small");
				}
				if (GameManager.Wheelie < 10)
				{
					GUI.Label(new Rect(280f, 10f, 50f, 90f), GameManager.Wheelie.ToString().PadLeft(2, '0'), "interface_values_big");
					GUI.Label(new Rect(284f, 40f, 50f, 90f), "10", "interface_values");
				}
				else
				{
					GUI.Label(new Rect(276f, 35f, 60f, 90f), "DONE", "interface_values_small");
				}
                GUI.EndGroup();
			}
			else if (GameManager.gameMode == "speed")
			{
				GUI.DrawTexture(new Rect(screenWidthDX - 640, screenHeightDX - 128, 640f, 128f), guiAirSpeed);
				GUI.Label(new Rect(screenWidthDX - 346, screenHeightDX - 71, 200f, 30f), GameManager.speedScore.ToString().PadLeft(6, '0'), "interface_values_bigger");
			}
			else if (GameManager.gameMode == "bonus")
			{
				GUI.DrawTexture(new Rect(screenWidthDX - 640, screenHeightDX - 128, 640f, 128f), guiBonusRoundup);
				GUI.Label(new Rect(screenWidthDX - 370, screenHeightDX - 82, 200f, 30f), GameManager.num_bonuses.ToString().PadLeft(2, '0'), "interface_values_biggest");
			}
			else
			{
				// Any mode other than the four handled here draws no bottom panel.
				if (GameManager.gameMode != "1to21")
				{
					return;
				}
				GUI.DrawTexture(new Rect(screenWidthDX - 640, screenHeightDX - 128, 640f, 128f), guiBubbleBonus);
				// A value of 22 or more is shown as "--" instead of a number.
				if (GameManager.nextBubble < 22)
				{
					GUI.Label(new Rect(screenWidthDX - 319, screenHeightDX - 101, 200f, 30f), GameManager.nextBubble.ToString().PadLeft(2, '0'), "interface_values_biggest");
				}
				else
				{
					GUI.Label(new Rect(screenWidthDX - 319, screenHeightDX - 101, 200f, 30f), "--", "interface_values_biggest");
				}
				if (GameManager.bubbleScore < 0)
				{
					// The sign goes ahead of the zero padding, so -42 is shown as "-00042".
					GUI.Label(new Rect(screenWidthDX - 335, screenHeightDX - 47, 200f, 30f), "-" + Mathf.Abs(GameManager.bubbleScore).ToString().PadLeft(5, '0'), "interface_values_bigger");
				}
				else
				{
					GUI.Label(new Rect(screenWidthDX - 335, screenHeightDX - 47, 200f, 30f), GameManager.bubbleScore.ToString().PadLeft(5, '0'), "interface_values_bigger");
				}
			}
		}
	}
}

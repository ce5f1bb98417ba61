using UnityEngine;
using System.Collections;

/// <summary>
/// The level's clock: gives the start signal, runs GameManager.gameTimer (down from the round's time
/// in timed mode, up otherwise) while the game is not paused, and spawns the teleports.
/// </summary>
public class gameTimer : MonoBehaviour
{
	public float startDelay = 3;
	public float roundTime = 120;
	// The level's teleport spots, inactive until spawned, named "myTeleport_0" and on.
	public GameObject[] teleports;
	
	public IEnumerator Start() {
		if (GameManager.gameMode == "timed") GameManager.gameTimer = roundTime;
		yield return new WaitForSeconds(startDelay);
		GameManager.can_start = true;
	}
	
	public void Update() {
		if (GameManager.can_start && !GameManager.pausing) {
			if (GameManager.gameMode == "timed") GameManager.gameTimer -= Time.deltaTime;
			else GameManager.gameTimer += Time.deltaTime;
		}
	}
	
	public void spawnTeleports() {
		foreach (GameObject spot in teleports) spot.active = true;
		GameManager.numTeleports = teleports.Length;
	}
}

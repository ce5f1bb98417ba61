/*
 * Shows the Bonus100p.png gizmo icon at this object's position in the editor.
 */
using System;
using UnityEngine;

[Serializable]
public class wp_Bonus_100p : MonoBehaviour
{
	public void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "Bonus100p.png");
	}
}

/*
 * Shows the add.png gizmo icon at this object's position in the editor.
 */
using System;
using UnityEngine;

[Serializable]
public class wp_1to41 : MonoBehaviour
{
	public void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "add.png");
	}
}

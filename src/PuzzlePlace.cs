/*
 * Marks a slot whose box collider becomes a trigger that pieces detect, drawn green in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class PuzzlePlace : MonoBehaviour
{
	void Awake ()
	{
		collider.isTrigger = true;
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.green;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.zero, ((BoxCollider)collider).size);
	}
}

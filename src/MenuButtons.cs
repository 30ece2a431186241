/*
 * Clicking this object's collider starts the game, turns off the room light and flips the button
 * 180 degrees.
 */
using UnityEngine;

public class MenuButtons : MonoBehaviour 
{
	public FullPuzzle puzzleMaster;
	public Light roomLight;

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}

	void OnMouseDown ()
	{
		puzzleMaster.BeginGame();
		roomLight.enabled = false;
		transform.Rotate(Vector3.right, 180f);
	}
}

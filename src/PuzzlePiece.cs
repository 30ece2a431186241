/*
 * Controls one piece: its slot pose, the scatter push, and what happens on pickup and drop. While
 * overlapping a PuzzlePlace trigger it keeps that place as its guess. When dropped with a guess it
 * glides into that place, and if the place is its own slot it is marked correct, recoloured and
 * reported to the master.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody), typeof(MeshCollider))]
public class PuzzlePiece : MonoBehaviour 
{
	public int peiceNumber;
	public bool isCorrect;
	public FullPuzzle master;
	public LayerMask puzzleLayer;
	public PuzzlePlace properPlace;
	public PuzzlePlace currentGuess;

	private Vector3 newLocalScale;
	private Transform explosion;
	public float minScale = .7f;

	[SerializeField] private bool chosen;
	private bool shrink = true;

	public void PrepExplosion (Transform _explosion)
	{
		// Copies the assembled pose into the slot, so every piece's starting position is its
		// answer.
		properPlace.transform.position = transform.position;
		properPlace.transform.rotation = transform.rotation;

		rigidbody.drag = 1f;
		explosion = _explosion;
		newLocalScale = Vector3.one * minScale;
	}

	public void Scatter ()
	{
		// A force of 700 from the explosion origin, with a radius of 10; pieces beyond that radius
		// get no push.
		rigidbody.AddExplosionForce(700f, explosion.position, 10f);
	}

	public void Pickup ()
	{
		chosen = true;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = false;
		transform.localScale = Vector3.one * minScale;
		renderer.material = master.puzzleSelectedMat;
		// Stops any glide in progress so it does not fight the drag.
		StopCoroutine("GotoGeuss");
	}

	public void Drop ()
	{
		chosen = false;
		rigidbody.useGravity = true;
		renderer.material = master.puzzleMat;

		if(currentGuess != null)
		{
			StartCoroutine("GotoGeuss");
			// Kinematic, so physics leaves the transform to the glide coroutine.
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;

			if(currentGuess == properPlace)
			{
				isCorrect = true;
				gameObject.layer = (int)System.Math.Log(puzzleLayer | 1, 2);
				renderer.material = master.puzzleCorrectMat;
				master.NextPiece(peiceNumber);
			}
		}
	}

	void OnTriggerStay (Collider c)
	{
		// Any trigger without a PuzzlePlace sets the guess to null.
		currentGuess = c.collider.gameObject.GetComponent<PuzzlePlace>();
	}

	void OnTriggerExit (Collider c)
	{
		// The guess is cleared only while the piece is carried, so a resting piece keeps its
		// place.
		if(chosen)
		{
			currentGuess = null;
		}
	}

	IEnumerator GotoGeuss ()
	{
		float time = 0;
		Vector3 start = this.transform.position;
		Quaternion startR = this.transform.rotation;

		// Time grows by frame time, so the glide takes about one second before snapping exactly
		// onto the place.
		while(time < 1)
		{
			transform.position =  Vector3.Lerp(start, currentGuess.transform.position, time);
			transform.rotation = Quaternion.Slerp(startR, currentGuess.transform.rotation, time);
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, time);

			time += Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}

		transform.position = currentGuess.transform.position;
		transform.rotation = currentGuess.transform.rotation;
		transform.localScale = Vector3.one;
	}

	void Update ()
	{
		if(chosen)
		{
		}
	}
}

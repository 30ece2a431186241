/*
 * Each frame locks the cursor unless Escape is held. A left click casts a ray from the camera
 * centre and grabs any PuzzlePiece it hits that is not yet correct. While the button is held the
 * piece is dragged toward a point carryDist ahead of the camera, and releasing the button drops
 * it.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
	public Camera myCamera;
	[SerializeField] private PuzzlePiece currentPiece;
	public float carryDist = .3f;
	public float carryDamp = 1f;

	void Start ()
	{
	
	}

	void Update ()
	{
		if(Input.GetKey(KeyCode.Escape))
		{
			Screen.lockCursor = false;
		}
		else 
		{
			Screen.lockCursor = true;
		}
		
		RaycastHit hit;

		if( Input.GetMouseButtonDown(0) )
		{
			if(Physics.Raycast(myCamera.transform.position, myCamera.transform.forward, out hit))
			{
				// A hit without a PuzzlePiece leaves currentPiece null, so nothing is carried.
				currentPiece = hit.collider.GetComponent<PuzzlePiece>();

				if(currentPiece != null)
				{
					// Pieces already placed correctly cannot be picked up again.
					if(currentPiece.isCorrect)
					{
						currentPiece = null;
					}
					else 
					{
						currentPiece.Pickup();
					}
				}
			}
		}

		if(Input.GetMouseButtonUp(0))
		{
			if(currentPiece != null)
			{
				currentPiece.Drop();
				currentPiece = null;
			}
		}

		// The force grows with the distance to the carry point, like a spring; the drag set in
		// PrepExplosion damps it.
		if(currentPiece != null)
		{
			// add forces to drag an object around
			currentPiece.rigidbody.AddForce((myCamera.transform.position + myCamera.transform.forward * carryDist) - currentPiece.transform.position);

			// rotation
			Vector3 up = myCamera.transform.position - currentPiece.transform.position;
			// Eases the piece's forward axis toward the camera by Time.deltaTime each frame.
			currentPiece.transform.rotation = Quaternion.Slerp( currentPiece.transform.rotation,  Quaternion.FromToRotation(currentPiece.transform.forward,up) * currentPiece.transform.rotation, Time.deltaTime );
		}
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		// Shows the carry point in the editor.
		Gizmos.DrawWireSphere(myCamera.transform.position + myCamera.transform.forward * carryDist, .3f);
	}
}

/*
 * Turns every object tagged PuzzlePiece into a draggable piece at wake, creating one placeKeeper
 * copy per piece to mark its assembled pose. Gravity stays off so pieces float until BeginGame
 * restores it and scatters them. Each correctly placed piece reports through NextPiece, and once
 * all are correct the floor falls and the level reloads four seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FullPuzzle : MonoBehaviour 
{
	public CharacterController character;
	public Transform explosionOrigin;
	public Material puzzleMat;
	public Material puzzleSelectedMat;
	public Material puzzleCorrectMat;
	public GameObject placeKeeper;
	public GameObject floor;
	public List<PuzzlePiece> pieces;
	private List<int> pieceOrder;
	public float startDelay = 3f;

	void Awake ()
	{
		List<GameObject> _pieces = GameObject.FindGameObjectsWithTag("PuzzlePiece").ToList();

		pieceOrder = new List<int>();

		for(int i = 0; i < _pieces.Count; i++)
		{
			GameObject place = (GameObject)Instantiate(placeKeeper);
			place.name += "_"+i;

			PuzzlePiece p = _pieces[i].AddComponent<PuzzlePiece>();

			p.peiceNumber = i;
			p.renderer.material = puzzleMat;
			// properPlace must be set before PrepExplosion, which moves that place onto the
			// piece's current pose.
			p.properPlace = place.GetComponent<PuzzlePlace>();
			p.PrepExplosion(explosionOrigin);
			p.master = this;

			pieces.Add(p);
		}
	}

	void Start ()
	{
		// Zero gravity holds the pieces in their assembled pose until BeginGame.
		Physics.gravity = new Vector3(0, 0f, 0);
	}

	void Update ()
	{
	}

	public void BeginGame ()
	{
		Physics.gravity = new Vector3(0, -9.81f, 0);

		for (int i = 0, count = pieces.Count; i < count; i++) 
		{
			pieces[i].Scatter();
		}
	}

	public void NextPiece (int next)
	{
		pieceOrder.Add(next);

		// Returns on the first wrong piece, so the floor drops only when every piece is correct.
		for (int i = 0; i < pieces.Count; i++) 
		{
			if(!pieces[i].isCorrect)
			{
				return;
			}
		}
		
		// With gravity restored, the new Rigidbody makes the floor fall.
		floor.AddComponent<Rigidbody>();
		Invoke("Restart", 4f);
	}

	private void Restart ()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
}

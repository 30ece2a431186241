// The host's part: builds the scene as the engine would, and plays it as a player would.
using System;
using UnityEngine;

public static class Game
{
	public static FullPuzzle master;
	public static Pickup player;
	public static MenuButtons menu;

	// Also what LoadLevel calls.
	public static void Load (int count)
	{
		// Clearing first lets a reload through LoadLevel replace the old level instead of adding
		// to it.
		Application.scene.Clear();
		// The level number is ignored, so every reload rebuilds the same number of pieces.
		Application.load = level => Load(count);
		master = new GameObject("Puzzle").AddComponent<FullPuzzle>();
		master.pieces = new();
		master.placeKeeper = new GameObject("Slot");
		master.placeKeeper.AddComponent<PuzzlePlace>();
		// Out of the scene list, the slot is passed by in frames, collisions, raycasts and the
		// Awake and Start calls below.
		Application.scene.Remove(master.placeKeeper);
		master.puzzleMat = new Material("Puzzle");
		master.puzzleSelectedMat = new Material("Selected");
		master.puzzleCorrectMat = new Material("Correct");
		master.floor = new GameObject("Floor");
		// The scale lands on the floor's transform, so its collider is a 40 by 1 by 40 box centred
		// on the origin, its top at y 0.5.
		master.floor.AddComponent<BoxCollider>().transform.localScale = new Vector3(40, 1, 40);
		master.explosionOrigin = master.floor.transform;
		for (int i = 0; i < count; i++)
		{
			GameObject piece = new GameObject("Piece" + i) { tag = "PuzzlePiece" };
			// Pieces stand 2 apart, centred on x 0: for 3 they stand at -2, 0 and 2, all at height
			// 2.
			piece.transform.position = new Vector3(2 * i - count + 1, 2, 0);
			piece.AddComponent<MeshCollider>();
			piece.AddComponent<Renderer>();
		}
		player = new GameObject("Camera").AddComponent<Pickup>();
		player.myCamera = player.gameObject.AddComponent<Camera>();
		menu = new GameObject("Menu").AddComponent<MenuButtons>();
		menu.puzzleMaster = master;
		menu.roomLight = new GameObject("Light").AddComponent<Light>();
		// The copy lets Awake add objects to the scene without breaking the loop, but objects
		// added that way get no Awake here.
		foreach (GameObject g in Application.scene.ToArray())
			g.SendMessage("Awake");
		Application.scene.ForEach(g => g.SendMessage("Start"));
	}

	public static void Run (float seconds)
	{
		// With the 0.02 step, Run(4) plays 200 frames and Run(1.5f) plays 75.
		for (int i = 0; i < seconds / Time.deltaTime; i++)
			Application.Frame();
	}

	public static void ShowGuides ()
	{
		Application.scene.ForEach(g =>
		{
			Gizmos.matrix = Matrix4x4.Identity;
			g.SendMessage("OnDrawGizmos");
		});
	}

	// Lets go, then aims from 1 m before the point and presses.
	public static void Take (Vector3 point)
	{
		// A press only counts when the button was up the frame before, so one released frame makes
		// the press below count.
		Input.mouse = false;
		Application.Frame();
		player.transform.position = point - Vector3.UnitZ;
		Input.mouse = true;
		Application.Frame();
	}

	// Carries the piece through each point, then lets go.
	public static void Carry (PuzzlePiece piece, params Vector3[] path)
	{
		foreach (Vector3 point in path)
			for (int i = 0; i < 1000 && Vector3.Distance(piece.transform.position, point) > .1f; i++)
			{
				// The camera stands carryDist short of the point along Z until the piece is within
				// 0.1 of the point, or for 1000 frames at most.
				player.transform.position = point - Vector3.UnitZ * player.carryDist;
				Application.Frame();
			}
		Input.mouse = false;
		Run(1.5f);
	}

	public static string Describe (PuzzlePiece p) => $"{p.gameObject.name} at {p.transform.position:F1}, {p.renderer.material.name} {p.transform.localScale.X:F1}";

	public static void Main (string[] args)
	{
		Load(args.Length > 0 ? int.Parse(args[0]) : 3);
		// Kept because a reload replaces master; the last line compares the two.
		FullPuzzle played = master;
		ShowGuides();
		menu.gameObject.SendMessage("OnMouseDown");
		Console.WriteLine($"Clicked: gravity {Physics.gravity}, light on {menu.roomLight.enabled}");
		Run(4);
		foreach (PuzzlePiece p in played.pieces)
		{
			Take(p.transform.position);
			Console.WriteLine("Taken: " + Describe(p));
			Carry(p, p.properPlace.transform.position);
			Console.WriteLine($"Dropped: {Describe(p)}, correct {p.isCorrect}");
		}
		Run(4);
		Console.WriteLine($"Floor fell to {played.floor.transform.position.Y:F0}; loaded again {master != played}, gravity {Physics.gravity}: " + Describe(master.pieces[0]));
	}
}

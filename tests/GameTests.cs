/*
 * Drives whole levels through the host's Game helpers and checks the outcome through Describe
 * strings, positions and engine statics. Begin gives the shared starting point: two pieces, the
 * menu clicked, four seconds of frames, the first piece taken. Scene, gravity and input are static
 * and shared, so every test starts with Load and sets back any input it holds.
 */
using System;
using System.IO;
using System.Numerics;
using UnityEngine;
using Xunit;
using static Game;

public class GameTests
{
	// Two pieces scattered, the first one taken.
	static PuzzlePiece Begin ()
	{
		Load(2);
		menu.gameObject.SendMessage("OnMouseDown");
		Run(4);
		Take(master.pieces[0].transform.position);
		return master.pieces[0];
	}

	static Vector3 Slot (int i) => master.pieces[i].properPlace.transform.position;

	[Fact]
	public void SetUpGivesEachPieceASlotWhereItStands ()
	{
		// Set away from zero first, so the zero asserted below must come from loading.
		Physics.gravity = Vector3.One;
		Load(2);
		PuzzlePiece p = master.pieces[1];
		// With 2 pieces, piece 1 stands at x = 2 * 1 - 2 + 1 = 1, and its slot sits at that same
		// point.
		Assert.Equal(("Piece1 at <1.0, 2.0, 0.0>, Puzzle 1.0", "Slot(Clone)_1", new Vector3(1, 2, 0), 1f, Vector3.Zero), (Describe(p), p.properPlace.gameObject.name, Slot(p.peiceNumber), p.rigidbody.drag, Physics.gravity));
	}

	[Fact]
	public void ATakenPieceIsCarriedFacingTheCamera ()
	{
		PuzzlePiece p = Begin();
		// Taking gives the piece the selected material and an X scale of 0.7.
		Assert.EndsWith("Selected 0.7", Describe(p));
		Input.escape = true;
		Run(10);
		Input.escape = false;
		Vector3 toEye = player.transform.position - p.transform.position;
		Assert.True(Vector3.Distance(toEye, new Vector3(0, 0, -.3f)) < .05f && Vector3.Dot(p.transform.forward, toEye) > .29f && !Screen.lockCursor);
		Run(.1f);
		// Five frames after escape is let go, the cursor is locked again.
		Assert.True(Screen.lockCursor);
	}

	[Fact]
	public void APlayedGameLocksEachPieceInItsOwnSlotAndRestarts ()
	{
		PuzzlePiece p = Begin();
		FullPuzzle played = master;
		Assert.Equal((-9.81f, false, -1f, true), (Physics.gravity.Y, menu.roomLight.enabled, MathF.Round(menu.transform.forward.Z), master.pieces[1].transform.position.X > 3));
		Carry(p, Slot(1));
		// With the camera at z -22, off the 40 m floor, this press takes nothing, so the wrongly
		// dropped piece still rests at slot 1.
		Take(new Vector3(0, 0, -21));
		Assert.Equal("Piece0 at <1.0, 2.0, 0.0>, Puzzle 1.0", Describe(p));
		Take(Slot(1));
		Carry(p, new Vector3(0, 3, -3));
		Assert.True(p.transform.position.Y < 1.1f);
		Take(p.transform.position);
		// 256 is bit 8 of the mask, the layer 8 asserted after the correct drop.
		p.puzzleLayer.value = 256;
		Carry(p, Slot(0));
		Take(Slot(0));
		Assert.Equal(("Piece0 at <-1.0, 2.0, 0.0>, Correct 1.0", Quaternion.Identity, Vector3.One, 8), (Describe(p), p.transform.rotation, p.transform.localScale, p.gameObject.layer));
		Take(played.pieces[1].transform.position);
		Carry(played.pieces[1], Slot(1));
		// The floor falls only once both pieces sit in their own slots.
		Assert.True(played.floor.transform.position.Y < -5);
		Run(3);
		Assert.Equal((false, Vector3.Zero), (played == master, Physics.gravity));
	}

	[Fact]
	public void GuidesShowTheCarryPointAndTheSlots ()
	{
		Load(1);
		StringWriter console = new();
		Console.SetOut(console);
		ShowGuides();
		Assert.Equal("red wire sphere at <0.00, 0.00, 0.30>, size 0.3\ngreen wire box at <0.00, 2.00, 0.00>, size <1, 1, 1>\n", console.ToString());
	}
}

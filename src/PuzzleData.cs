/*
 * Holds static puzzle state loaded from the Game_Puzzles/PuzzleData JSON resource. It also picks
 * character pieces for the current puzzle. Call LoadJsonPuzzleData or LoadRandomPuzzle first, so
 * that currentPuzzleNum points at a loaded puzzle. LoadRandomCharacters then draws distinct
 * two-digit ids from the number set whose key equals that puzzle's name. ClearData resets all
 * three static fields together.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class PuzzleData {
	public static List<Puzzle> puzzles = new List<Puzzle> ();
	public static int currentPuzzleNum = -1;
	public static List<string> characterPuzzlePieces = new List<string> ();

	private static readonly int[] Grassland = { 1, 2, 3, 4, 5, 6, 7, 8 };
	private static readonly int[] Mountain = { 9, 10, 11, 12, 13, 14, 15, 16 };
	private static readonly int[] Volcano = { 17, 18, 19, 20, 21, 22, 23, 24 };
	private static readonly int[] Forest = { 25, 26, 27, 28, 29, 30, 31, 32 };
	private static readonly int[] Beach = { 33, 34, 35, 36, 37, 38, 39, 40 };

	private static readonly Dictionary<string, int[]> characterSets = new Dictionary<string, int[]> {
		{ "Grassland", Grassland },
		{ "Mountain", Mountain },
		{ "Volcano", Volcano },
		{ "Forest", Forest },
		{ "Beach", Beach }
	};


	public class Puzzle {
		public string puzzleName;
		public List<Vector2> puzzlePositions;
	}

	public static void LoadJsonPuzzleData () {
		TextAsset txt = Resources.Load("Game_Puzzles/PuzzleData") as TextAsset;
		var data = JSON.Parse(txt.text);

		// Each top-level JSON entry needs a "name" string and a "locations" array of [x, y] pairs.
		for (int i = 0; i < data.Count; i++) {
			Puzzle puzzle = new Puzzle();
			puzzle.puzzlePositions = new List<Vector2>();

			puzzle.puzzleName = data[i]["name"];

			var positions = data[i]["locations"];
			for (int j = 0; j < positions.Count; j++) {
				puzzle.puzzlePositions.Add(new Vector2(positions[j][0].AsFloat, positions[j][1].AsFloat));
			}

			puzzles.Add (puzzle);
		}
	}

	/// <summary>
	/// Removes the previously chosen puzzle before picking, so puzzles do not repeat until the list
	/// is nearly empty. Example: five puzzles loaded, the first call picks from 0–4, and the next
	/// call removes that one and picks from the remaining four. Once one or none is left, the list
	/// is cleared and reloaded, which also empties characterPuzzlePieces.
	/// </summary>
	public static void LoadRandomPuzzle () {
		if (puzzles.Count > 1) {
			if (currentPuzzleNum != -1) {
				puzzles.RemoveAt (currentPuzzleNum);	
			}
			currentPuzzleNum = UnityEngine.Random.Range (0, puzzles.Count);
		} else {
			ClearData ();
			LoadJsonPuzzleData ();
			currentPuzzleNum = UnityEngine.Random.Range (0, puzzles.Count);
		}
	}
			
	/// <summary>
	/// Appends six ids that are distinct from each other and from anything already in
	/// characterPuzzlePieces. Each set holds eight values, so a fresh list always finds six.
	/// </summary>
	public static void LoadRandomCharacters () {
		System.Random rnd = new System.Random();
		for (int i = 0; i < 6; i++) {
			int[] rndSet;
			// The current puzzle's name must match one of the characterSets keys.
			characterSets.TryGetValue (puzzles [currentPuzzleNum].puzzleName, out rndSet);

			// "{0:00}" pads to two digits, so 7 becomes "07" and 25 stays "25".
			string rndChar = string.Format ("{0:00}", rndSet[rnd.Next(0, rndSet.Length)]);
			while (CheckCharacter (rndChar)) {
				rndChar = string.Format ("{0:00}", rndSet[rnd.Next(0, rndSet.Length)]);
			}
			characterPuzzlePieces.Add (rndChar);
		}
	}

	public static bool CheckCharacter (string charRan) {
		bool hasPuzzle = false;
		for (int i = 0; i < characterPuzzlePieces.Count; i++) {
			if (charRan == characterPuzzlePieces[i]) {
				hasPuzzle = true;
				break;
			}
		}
		return hasPuzzle;
	}

	public static void ClearData () {
		puzzles.Clear ();
		characterPuzzlePieces.Clear ();
		currentPuzzleNum = -1;
	}
}

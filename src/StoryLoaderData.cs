using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The text of one storybook: its pages in order and the closing line.
/// </summary>
public class StoryLoaderData {
	public static List<string> pages = new List<string> ();
	public static string end = string.Empty;

	public static void LoadJsonStoryData (int book) {
		// This loads Resources/Game_Stories/StoryBook<book> as text: a JSON object with "pages", an
		// array of page texts, and "end". Words are split on spaces; a line break starts the word after it.
		ClearData ();
		TextAsset txt = Resources.Load("Game_Stories/StoryBook" + book) as TextAsset;
		var data = JSON.Parse(txt.text);

		var bookPages = data["pages"];
		for (int i = 0; i < bookPages.Count; i++) {
			pages.Add (bookPages[i].Value);
		}
		end = data["end"].Value;
	}

	public static void ClearData () {
		pages.Clear ();
		end = string.Empty;
	}
}

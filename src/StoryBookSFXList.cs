using System.Collections.Generic;

/// <summary>
/// The sound clips each storybook page loads, ten entries per book: book 1 page 1 is entry 0.
/// </summary>
public class StoryBookSFXList {
	public static List<List<string>> sfxList = BuildList ();

	static List<List<string>> BuildList () {
		List<List<string>> list = new List<List<string>> ();
		for (int book = 1; book <= 3; book++) {
			for (int page = 1; page <= 10; page++) {
				list.Add (new List<string> { "stories_b" + book + "_" + string.Format ("{0:00}", page) + "_sfx" });
			}
		}
		return list;
	}
}

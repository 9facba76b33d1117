using UnityEngine;

/// <summary>
/// The storybook shelf (Game_Stories_Select): a tap on a book opens it in the reader.
/// </summary>
public class UIManager_StoriesSelect : UIManager
{
	// the book the reader opens when its scene starts
	public static int chosenBook = 1;

	protected override void HandleClick(tk2dUIItem clickedItem)
	{
		switch (clickedItem.name)
		{
			case "Book1":
			case "Book2":
			case "Book3":
				chosenBook = int.Parse(clickedItem.name.Substring(4));
				LoaderManager.Instance.LoadScene(LoadableScene.Game_Stories, true);
				break;
		}
	}
}

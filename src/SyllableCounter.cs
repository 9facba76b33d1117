using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts a word's syllables and highlights a word of the story for as long as its syllables take.
/// </summary>
public class SyllableCounter : MonoBehaviour
{
	public float highlightSpeed = 0.25f;

	public Color highlightColor = new Color(0.9f, 0.45f, 0.1f);

	/// <summary>
	/// Counts groups of vowels, not counting a silent final "e"; every word has at least one.
	/// </summary>
	public int CountSyllables(string word)
	{
		string letters = string.Empty;
		foreach (char c in word.ToLowerInvariant())
		{
			if (char.IsLetter(c))
			{
				letters += c;
			}
		}
		if (letters.EndsWith("e") && !letters.EndsWith("le"))
		{
			letters = letters.Substring(0, letters.Length - 1);
		}
		int count = 0;
		bool lastWasVowel = false;
		foreach (char c in letters)
		{
			bool isVowel = "aeiouy".IndexOf(c) >= 0;
			if (isVowel && !lastWasVowel)
			{
				count++;
			}
			lastWasVowel = isVowel;
		}
		return Mathf.Max(1, count);
	}

	public IEnumerator WordHighlight(Text text)
	{
		if (text == null)
		{
			yield break;
		}
		text.color = highlightColor;
		yield return new WaitForSeconds(CountSyllables(text.text) * highlightSpeed);
	}
}

/*
 * A parent gate. Each time it is enabled it draws a random four-digit code, shows it as localized
 * number words, and starts listening to the digit buttons. Only the last four typed digits are
 * kept. A match sets passed and raises OnPassedTest, while four wrong digits reset the display to
 * dashes. Awake must find the buttons before OnEnable adds handlers; OnDisable removes them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ParentGate : MonoBehaviour
{
	public event System.Action OnPassedTest;

	tk2dUIItem[] numberButtons;
	Text codeWords;
	Text codeNumbers;

	/// <summary>
	/// Replaced by GenerateCode on every enable.
	/// </summary>
	string correctCode = "3942";
	string enteredCode = string.Empty;

	public bool passed
	{
		get; private set;
	}

	void Awake()
	{
		// prep the transform assets
		codeWords = this.transform.Find("CodeWords").GetComponentInChildren<Text>();
		codeNumbers = this.transform.Find("CodeNumbers").GetComponentInChildren<Text>();
		codeWords.text = string.Empty;
		codeNumbers.text = string.Empty;

		numberButtons = this.transform.Find("Numbers").GetComponentsInChildren<tk2dUIItem>();
		foreach (var btn in numberButtons)
		{
			// Button labels come from object names, which HandleNumberButton also appends as the
			// digit, so each child of Numbers must be named with a single digit.
			btn.GetComponentInChildren<Text>().text = btn.name;
		}
	}

	void OnEnable()
	{
		GenerateCode();
		// GenerateCode left "----" here; clearing it does not change the dashes still on screen.
		enteredCode = string.Empty;

		foreach (var btn in numberButtons)
		{
			btn.OnDownUIItem += HandleDown;
			btn.OnReleaseUIItem += HandleUp;
			btn.OnClickUIItem += HandleNumberButton;
		}
	}

	void OnDisable()
	{
		foreach (var btn in numberButtons)
		{
			btn.OnDownUIItem -= HandleDown;
			btn.OnReleaseUIItem -= HandleUp;
			btn.OnClickUIItem -= HandleNumberButton;
		}
	}

	protected virtual void HandleDown(tk2dUIItem clickedItem)
	{
		clickedItem.transform.DOKill();
		clickedItem.transform.localScale = Vector3.one * 0.9f;
	}

	protected virtual void HandleUp(tk2dUIItem clickedItem)
	{
		clickedItem.transform.DOKill();
		clickedItem.transform.DOScale(Vector3.one * 1f, 0.25f).SetEase(Ease.OutElastic, 5f);
	}

	void HandleNumberButton(tk2dUIItem clickedItem)
	{
		BraviRix.instance.PlaySound("ui_info_button");
		string number = clickedItem.transform.name;

		// only keep the last digits
		enteredCode += number;
		// Keeps the last four characters: "39425" starts at 1 and becomes "9425"; the clamp holds
		// the start at 0 while the string is shorter.
		int startIndex = Mathf.Clamp(enteredCode.Length - 4, 0, enteredCode.Length);
		enteredCode = enteredCode.Substring(startIndex);

		codeNumbers.text = enteredCode;

		// check to see if code is correct
		if (enteredCode == correctCode)
		{
			passed = true;
			if (OnPassedTest != null) OnPassedTest();
		}
		else if (!enteredCode.Contains("-") && enteredCode.Length == correctCode.Length)
		{
			// Resets only after four real digits: from "----", pressing 7 gives "----7", trimmed
			// to "---7", which still holds "-", so no reset happens until a full wrong code is
			// entered.
			enteredCode = "----";
			codeNumbers.text = enteredCode;
		}
	}

	public void GenerateCode()
	{
		passed = false;

    // Range with int bounds excludes 10, so each digit is 0–9 and a leading zero is possible.
    correctCode = Random.Range(0, 10).ToString();
    correctCode = correctCode + Random.Range(0, 10).ToString();
    correctCode = correctCode + Random.Range(0, 10).ToString();
    correctCode = correctCode + Random.Range(0, 10).ToString();

    // Each digit indexes the localized "numbers" array, which therefore needs ten entries in
    // order, 0 through 9.
    string wordCode = StringForInt(int.Parse(correctCode[0].ToString()));
    wordCode += ", ";
		wordCode += StringForInt(int.Parse(correctCode[1].ToString()));
    wordCode += ", ";
		wordCode += StringForInt(int.Parse(correctCode[2].ToString()));
    wordCode += ", ";
		wordCode += StringForInt(int.Parse(correctCode[3].ToString()));

    enteredCode = "----";
    codeWords.text = wordCode;
    codeNumbers.text = enteredCode;
  }

	string StringForInt(int i)
	{
		return CuriousLocalization.GetLocalizedString("info/parentGate/numbers", i);
	}
}

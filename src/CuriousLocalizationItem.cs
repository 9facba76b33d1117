/*
 * Each time the object is enabled, sets the UI Text on the same object to the localized string at
 * IDPath (and at Index, when it is zero or more).
 */
using UnityEngine;
using UnityEngine.UI;

public class CuriousLocalizationItem : MonoBehaviour
{
	public string IDPath;
	public int Index = -1;

	void OnEnable()
	{
		Text text = GetComponent<Text>();
		if(text != null)
		{
			text.text = CuriousLocalization.GetLocalizedString(IDPath, Index);
		}
	}
}

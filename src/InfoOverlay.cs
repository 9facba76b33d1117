using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Title's info panel: the parent gate first, then the legal page once the gate is passed.
/// Needs children "ParentGate", "Legal" (with a Text) and "CloseButton".
/// </summary>
public class InfoOverlay : MonoBehaviour
{
	public event Action OnClosed;

	// the legal page, rewritten for offline display
	public TextAsset legalPage;

	ParentGate parentGate;
	GameObject legal;
	tk2dUIItem closeButton;

	void Awake()
	{
		parentGate = transform.Find("ParentGate").GetComponent<ParentGate>();
		legal = transform.Find("Legal").gameObject;
		closeButton = transform.Find("CloseButton").GetComponent<tk2dUIItem>();
	}

	void OnEnable()
	{
		parentGate.OnPassedTest += HandlePassedTest;
		closeButton.OnClick += Hide;
	}

	void OnDisable()
	{
		parentGate.OnPassedTest -= HandlePassedTest;
		closeButton.OnClick -= Hide;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		legal.SetActive(false);
		// re-enabling the gate asks for a fresh code
		parentGate.gameObject.SetActive(false);
		parentGate.gameObject.SetActive(true);
	}

	public void Hide()
	{
		bool wasShown = gameObject.activeSelf;
		gameObject.SetActive(false);
		if (wasShown && OnClosed != null) OnClosed();
	}

	void HandlePassedTest()
	{
		parentGate.gameObject.SetActive(false);
		legal.SetActive(true);
		legal.GetComponentInChildren<Text>().text = legalPage != null ? DaldedorLegal.EditContent(legalPage.text) : string.Empty;
	}
}

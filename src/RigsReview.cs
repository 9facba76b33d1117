/*
 * Builds a review screen for creature rigs with one button per DaldedorID, sorted by name. A press
 * loads that rig into this object for the Registry scene, lists the games it supports in the
 * footer and starts its review playback. Every frame the header shows the rig's name and current
 * animation sequence. Another button cycles the camera background through a list of colors.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

public class RigsReview : MonoBehaviour
{
    public Button prefabRigButton;
    public Transform content;
    public Button backgroundColorButton;
    public Color[] backgroundColors;

    public Text header;
    public Text footer;

    private int backgroundColorIndex;
    private string[] daldedorStrings;
    private Button[] rigButtons;
    private DaldedorRig daldedorRig;

    private void Awake()
    {
        var numDaldedor = Enum.GetValues(typeof(DaldedorID)).Length;
        daldedorStrings = new string[numDaldedor];
        for (var i = 0; i < numDaldedor; i++)
        {
            var id = (DaldedorID)i;
            daldedorStrings[i] = id.ToString();
        }
        // Sorting makes the list alphabetical, so a button's index no longer matches its enum
        // value; HandleRigButton parses the id back from the button's name instead.
        Array.Sort(daldedorStrings);

        rigButtons = new Button[numDaldedor];

        for (var i = 0; i < numDaldedor; i++)
        {
            var button = Instantiate<Button>(prefabRigButton, content);
            button.transform.localScale = Vector3.one;
            button.name = daldedorStrings[i];
            button.GetComponentInChildren<Text>().text = button.name;
            // button is declared inside the loop, so each lambda keeps its own button.
            button.onClick.AddListener(() => HandleRigButton(button));
            rigButtons[i] = button;
        }

        header.text = "Choose a Pokémon";
        footer.text = string.Empty;

        backgroundColorButton.onClick.AddListener(NextBackgroundColor);
        NextBackgroundColor();
    }

    private void Start()
    {
        // Loads a fixed starting rig so the screen is not empty at launch.
        LoadDaldedor(DaldedorID.Eevee, LoadableScene.Registry);
    }

    private void Update()
    {
        if (daldedorRig != null)
        {
            // Shows the playing animation sequence each frame; the footer is left as LoadDaldedor
            // set it.
            header.text = daldedorRig.name + "\n" + daldedorRig.animator.currentSequence.name;
        }
        else
        {
            header.text = "Choose a Pokémon";
            footer.text = string.Empty;
        }
    }

    private void HandleRigButton(Button button)
    {
        DaldedorID id = (DaldedorID)Enum.Parse(typeof(DaldedorID), button.name);
        LoadDaldedor(id, LoadableScene.Registry);
    }

    /// <summary>
    /// Only one rig is kept: the old one is destroyed immediately, before the new load. The footer
    /// lists supported games, each followed by a separator, with Celebration last and unseparated;
    /// for example "Grooming | Feeding | Celebration".
    /// </summary>
    private void LoadDaldedor(DaldedorID id, LoadableScene scene)
    {
        if (this.daldedorRig != null)
        {
            DestroyImmediate(this.daldedorRig.gameObject);
        }

        var data = DaldedorData.DataForDaldedor(id);
        daldedorRig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(data, transform, scene);

        string footerString = "Rig Supports:\n";
        if (daldedorRig.RigSupportsGame(LoadableScene.Game_Grooming))
        {
            footerString += "Grooming | ";
        }
        if (daldedorRig.RigSupportsGame(LoadableScene.Game_Feeding))
        {
            footerString += "Feeding | ";
        }
        if (daldedorRig.RigSupportsGame(LoadableScene.Game_Tunes))
        {
            footerString += "Tunes | ";
        }
        if (daldedorRig.RigSupportsGame(LoadableScene.Registry))
        {
            footerString += "Celebration";
        }
        footer.text = footerString;

        daldedorRig.StartRigReview();
    }

    /// <summary>
    /// Applies the current color, then advances and wraps the index, so Awake's call shows color 0
    /// and each click shows the next; the array must hold at least one color.
    /// </summary>
    private void NextBackgroundColor()
    {
        Camera.main.backgroundColor = backgroundColors[backgroundColorIndex];
        backgroundColorIndex++;
        if (backgroundColorIndex >= backgroundColors.Length)
        {
            backgroundColorIndex = 0;
        }
    }
}

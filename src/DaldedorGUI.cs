/*
 * A Unity IMGUI panel lets the user pick a DaldedorID and a scene name, load a rig for that pair,
 * and then turn or flip the rig in the scene. Awake builds the sorted list of ID names once. OnGUI
 * redraws the panel on each GUI event and turns the chosen names back into enum values.
 * LoadDaldedor replaces the held rig, then tells a FateExampleGUI in the scene to refresh its
 * list.
 */
using System;
using UnityEngine;

public class DaldedorGUI : MonoBehaviour
{
    int daldedorSelection;
    string[] daldedorStrings;

    /// <summary>
    /// On Load each entry is parsed as a LoadableScene name, so it must match a member exactly or
    /// Enum.Parse throws.
    /// </summary>
    string[] scaleStrings = { "Registry", "Room_Hub", "Game_Feeding", "Game_Grooming", "Game_Flashlight", "Game_Tunes" };
    int scaleSelection;

    DaldedorRig daldedorRig;

    private void Awake()
    {
        int numDaldedor = Enum.GetValues(typeof(DaldedorID)).Length;
        daldedorStrings = new string[numDaldedor];
        for (int i = 0; i < numDaldedor; i++)
        {
            // The cast assumes DaldedorID values run without gaps from 0 to count minus 1.
            DaldedorID daldedorID = (DaldedorID)i;
            daldedorStrings[i] = daldedorID.ToString();
        }

        // Sorting breaks the link between index and enum value, so Load maps a selection back
        // through Enum.Parse on its name rather than casting the index.
        Array.Sort(daldedorStrings);
    }

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical("Box", GUILayout.Height(Screen.height));
        
        // The grid lays the names out in two columns, and the chosen index is kept in the field
        // from one frame to the next.
        daldedorSelection = GUILayout.SelectionGrid(daldedorSelection, daldedorStrings, 2);
        GUILayout.Space(25);

        scaleSelection = GUILayout.SelectionGrid(scaleSelection, scaleStrings, 2);
        GUILayout.Space(25);

        if (GUILayout.Button("Load", GUILayout.Height(100)))
        {
            DaldedorID daldedorID = (DaldedorID)Enum.Parse(typeof(DaldedorID), daldedorStrings[daldedorSelection]);
            LoadableScene scene = (LoadableScene)Enum.Parse(typeof(LoadableScene), scaleStrings[scaleSelection]);
            LoadDaldedor(daldedorID, scene);
        }
        GUILayout.Space(25);

        // Turn and Flip do nothing before a rig is loaded.
        if (GUILayout.Button("Turn...", GUILayout.Height(70)) && FindObjectOfType<DaldedorRig>() != null)
        {
            DaldedorRig daldedorRig = FindObjectOfType<DaldedorRig>();
            DaldedorDirection direction = DaldedorDirection.Left;
            // The new direction is the opposite of the current one: Left becomes Right, and any
            // other value becomes Left.
            if (daldedorRig.facingDirection == DaldedorDirection.Left)
                direction = DaldedorDirection.Right;
            daldedorRig.Turn(direction);
        }

        if (GUILayout.Button("Flip!", GUILayout.Height(70)) && FindObjectOfType<DaldedorRig>() != null)
        {
            DaldedorRig daldedorRig = FindObjectOfType<DaldedorRig>();
            daldedorRig.Flip();
        }

        GUILayout.EndVertical();


        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    void LoadDaldedor(DaldedorID id, LoadableScene scene)
    {
        if (daldedorRig != null)
        {
            // DestroyImmediate removes the old rig before the new one is loaded, rather than at
            // the end of the frame.
            DestroyImmediate(daldedorRig.gameObject);
        }

        DaldedorData daldedorData = DaldedorData.DataForDaldedor(id);
        daldedorRig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(daldedorData, transform, scene);
        daldedorRig.Idle(false);

        // A FateExampleGUI must exist in the scene; without one this line throws.
        FindObjectOfType<FateExampleGUI>().RefreshFateList();
    }
}

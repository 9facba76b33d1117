/*
 * Runs the celebration screen. SetupContent loads four character rigs into daldedorHolders, whose
 * index order fixes which character goes where, and poses the host. StartContent then plays three
 * voice lines one after another and reveals the skip button only when the last has finished.
 * Pressing skip loads the hub room scene. Taps on the host or on a holder end the tap animation of
 * that rig, and these handlers are attached in OnEnable and detached in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;


#region UIManager_Celebration

public class UIManager_Celebration : UIManager {

    public Transform[] daldedorHolders;
    public HostRig host;

    DaldedorRig popplio;
    DaldedorRig pikachu;
    DaldedorRig litten;
    DaldedorRig rowlet;

    #region SetupContent
    /// <summary>
    /// daldedorHolders needs at least four entries: indexes 0 to 3 receive Popplio, Pikachu, Litten
    /// and Rowlet. The shadow and idle calls run before base.SetupContent.
    /// </summary>
    protected override void SetupContent() {
        popplio = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(DaldedorID.Popplio), daldedorHolders[0], LoadableScene.Room_Hub);
        popplio.HideShadow();
        popplio.EndIdle(true);

        pikachu = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(DaldedorID.Pikachu), daldedorHolders[1], LoadableScene.Room_Hub);
        pikachu.HideShadow();
        pikachu.EndIdle(true);

        litten = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(DaldedorID.Litten), daldedorHolders[2], LoadableScene.Room_Hub);
        litten.HideShadow();
        litten.EndIdle(true);

        rowlet = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(DaldedorData.DataForDaldedor(DaldedorID.Rowlet), daldedorHolders[3], LoadableScene.Room_Hub);
        rowlet.HideShadow();
        rowlet.EndIdle(true);

        host.Idle("Pose1", false);

        EventController.Instance.HideBackButton(false);
        EventController.Instance.HideEggButton(false);

        base.SetupContent();
    }

    protected override void SetupComplete() {
        base.SetupComplete();

        EventController.Instance.HideBackButton(false);
        EventController.Instance.HideEggButton(false);
    }
    #endregion


    #region IManagerMethods

    protected override void StartContent() {
        base.StartContent();

        // The coroutine is started by its string name so that StopCoroutine with the same name in
        // StopContent can halt it.
        StartCoroutine("ContentRoutine");
    }

    protected override void StopContent() {
        base.StopContent();

        StopCoroutine("ContentRoutine");
    }

    #endregion


    #region Event Handling
    protected override void OnEnable() {
        base.OnEnable();

        host.GetComponent<tk2dUIItem>().OnClick += HandleHost;

        // Every holder must carry a tk2dUIItem. OnClickUIItem passes the clicked item, so one
        // handler can serve all four holders.
        foreach (Transform daldedorHolder in daldedorHolders) {
            daldedorHolder.GetComponent<tk2dUIItem>().OnClickUIItem += HandleDaldedor;
        }

        EventController.Instance.OnSkipButton += HandleSkipButton;
    }

    protected override void OnDisable() {
        base.OnDisable();

        host.GetComponent<tk2dUIItem>().OnClick -= HandleHost;

        foreach (Transform daldedorHolder in daldedorHolders) {
            daldedorHolder.GetComponent<tk2dUIItem>().OnClickUIItem -= HandleDaldedor;
        }

        EventController.Instance.OnSkipButton -= HandleSkipButton;
    }

    void HandleHost() {
        host.EndTap();
    }

    void HandleDaldedor(tk2dUIItem item) {
        // This finds the rig that SetupContent loaded under the clicked holder.
        DaldedorRig rig = item.GetComponentInChildren<DaldedorRig>();
        rig.EndTap();
    }
    #endregion


    /// <summary>
    /// Waiting for each voice line to finish keeps the lines from overlapping.
    /// </summary>
    IEnumerator ContentRoutine() {
        BraviRix.instance.PlayVO("celebration_02", BraviRixVO.Celebration);
        yield return BraviRix.instance.WaitForBraviRixVOComplete();

        BraviRix.instance.PlayVO("celebration_03", BraviRixVO.Celebration);
        yield return BraviRix.instance.WaitForBraviRixVOComplete();

        BraviRix.instance.PlayVO("celebration_04", BraviRixVO.Celebration);
        yield return BraviRix.instance.WaitForBraviRixVOComplete();

        EventController.Instance.RevealSkipButton();
    }


    protected override void HandleSkipButton() {
        base.HandleSkipButton();

        // This returns to the hub room, the same scene the rigs were loaded for in SetupContent.
        LoaderManager.Instance.LoadScene(LoadableScene.Room_Hub, true, 0.0f);
    }
}
#endregion

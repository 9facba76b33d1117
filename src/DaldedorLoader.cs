/*
 * Instantiates a rig prefab from Resources for the given data and sets it up with that data. It
 * then sizes the rig for the target scene and attaches it at the parent's origin with the parent's
 * layer. The loader is reached through a lazily created shared instance.
 */
using UnityEngine;

public class DaldedorLoader
{
    private static DaldedorLoader instance;
    public DaldedorLoader()
    {
    }
    public static DaldedorLoader Instance
    {
        get
        {
            // The instance is created on first read, and assignments to Instance are ignored, so
            // every caller gets the same loader.
            if (instance == null)
            {
                instance = new DaldedorLoader();
            }
            return instance;
        }
        set
        {
        }
    }
    public DaldedorRig LoadDaldedorRigIntoParent(DaldedorData daldedorData, Transform parent, LoadableScene scene = LoadableScene.Title)
    {
        // The prefab must sit under a Resources folder at this path and be named exactly like
        // daldedorData.name.
        string path = "Shared/Prefabs/Daldedor/" + daldedorData.name;
        GameObject rigObject = Object.Instantiate(Resources.Load<GameObject>(path));
        rigObject.name = daldedorData.name;
        DaldedorRig rig = rigObject.GetComponent<DaldedorRig>();
        rig.Setup(daldedorData);
        Vector3 scale = Vector3.one;
        switch (scene)
        {
            case LoadableScene.Title:
                // Each scene's scale is taken relative to fateScale; for example, titleScale 2 and
                // fateScale 4 give a uniform scale of 0.5.
                scale = Vector3.one * (daldedorData.titleScale / daldedorData.fateScale);
                break;
            case LoadableScene.Registry:
                scale = Vector3.one * (daldedorData.registryScale / daldedorData.fateScale);
                break;
            case LoadableScene.Room_Hub:
            case LoadableScene.Room_Tower:
            case LoadableScene.Room_Lounge:
            case LoadableScene.Room_Playroom:
                scale = Vector3.one * (daldedorData.roomScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Playground:
                scale = Vector3.one * (daldedorData.playgroundScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Feeding:
                scale = Vector3.one * (daldedorData.feedingScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Flashlight:
                scale = Vector3.one * (daldedorData.flashlightScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Tunes:
                scale = Vector3.one * (daldedorData.tunesScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Grooming:
                scale = Vector3.one * (daldedorData.groomingScale / daldedorData.fateScale);
                break;
            // Puzzles, Stars and any scene not listed keep the default scale of one.
            case LoadableScene.Game_Puzzles:
                break;
            case LoadableScene.Game_Stars:
                break;
        }
        // A zero or negative ratio, such as from a scene scale left at 0, falls back to unit scale
        // so the rig never collapses or flips.
        if (scale.x <= 0f)
        {
            scale = Vector3.one;
        }
        // Parenting comes first because the local scale, position and rotation set next are only
        // meaningful relative to the new parent.
        rigObject.transform.parent = parent;
        rigObject.transform.localScale = scale;
        rigObject.transform.localPosition = Vector3.zero;
        rigObject.transform.localRotation = Quaternion.identity;
        rigObject.transform.SetLayer(parent.gameObject.layer, true);
        return rig;
    }
}

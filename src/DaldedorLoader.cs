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
        GameObject gameObject = Object.Instantiate(Resources.Load<GameObject>(path));
        gameObject.name = daldedorData.name;
        DaldedorRig component = gameObject.GetComponent<DaldedorRig>();
        component.Setup(daldedorData);
        Vector3 vector = Vector3.one;
        switch (scene)
        {
            case LoadableScene.Title:
                // The scene's scale is divided by fateScale, so values are relative to it; e.g.
                // titleScale 1.5 with fateScale 0.5 gives a uniform scale of 3.
                vector = Vector3.one * (daldedorData.titleScale / daldedorData.fateScale);
                break;
            case LoadableScene.Registry:
                vector = Vector3.one * (daldedorData.registryScale / daldedorData.fateScale);
                break;
            case LoadableScene.Room_Hub:
            case LoadableScene.Room_Tower:
            case LoadableScene.Room_Lounge:
            case LoadableScene.Room_Playroom:
                vector = Vector3.one * (daldedorData.roomScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Playground:
                vector = Vector3.one * (daldedorData.playgroundScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Feeding:
                vector = Vector3.one * (daldedorData.feedingScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Flashlight:
                vector = Vector3.one * (daldedorData.flashlightScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Tunes:
                vector = Vector3.one * (daldedorData.tunesScale / daldedorData.fateScale);
                break;
            case LoadableScene.Game_Grooming:
                vector = Vector3.one * (daldedorData.groomingScale / daldedorData.fateScale);
                break;
            // Puzzles and Stars keep the unit scale.
            case LoadableScene.Game_Puzzles:
                break;
            case LoadableScene.Game_Stars:
                break;
        }
        // A zero or negative ratio, such as an unset scene scale, falls back to unit scale.
        // Checking x alone is enough because all three components are equal.
        if (vector.x <= 0f)
        {
            vector = Vector3.one;
        }
        // The parent is set first so the scale, position and rotation below apply relative to it.
        gameObject.transform.parent = parent;
        gameObject.transform.localScale = vector;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.SetLayer(parent.gameObject.layer, true);
        return component;
    }
}

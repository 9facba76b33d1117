/*
 * Shows one entry of a carousel: a spline silhouette built from a per-id prefab and, on request, a
 * loaded rig that replaces the silhouette as it fades out. The owning manager calls LoadDaldedor
 * once, then calls RenderAtOffset every frame with the spot's signed distance from the centre in
 * index units. It calls LoadRig or UnloadRig as the spot comes into or leaves range. OnRigLoaded
 * tells the manager that a load request has settled, so it can start the next one.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;


public class RegistrySpot : MonoBehaviour {

    /// <summary>
    /// World units between the centre slot and its first neighbour; public so the manager can turn
    /// drag distances into index changes.
    /// </summary>
    public const int xOffset = 900;
    private const int yOffset = 250;
    private const int zOffset = 5;
    /// <summary>
    /// Scale factor applied for each step away from the centre; each further slot also shrinks its
    /// spacing by this factor.
    /// </summary>
    private const float scaleOffset = 0.6f;

    public Color foreColor;
    public Color backColor;
    public Color unlockedForeColor;
    public Color unlockedBackColor;

    [HideInInspector]
    public int index;

	private RageSpline shape;
    /// <summary>
    /// Fill alpha of the silhouette, combined with the fill colour in RenderAtOffset; the fade
    /// tween drives it from 1 to 0.
    /// </summary>
    private float shapeAlpha = 1.0f;


    public tk2dUIItem button { get; private set; }
    public DaldedorData daldedorData { get; private set; }
    public DaldedorRig daldedorRig { get; private set; }


    /// <summary>
    /// Raised after a load request settles, and at once when the rig was already loaded, so a
    /// listener can chain loads.
    /// </summary>
    public event Action<RegistrySpot> OnRigLoaded;


    void Awake() {
        button = GetComponent<tk2dUIItem>();
    }


    public void LoadDaldedor(DaldedorData data) {
        daldedorData = data;

        // Reset so the spot sits at the carousel origin until RenderAtOffset places it.
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;

        var path = "Shared/Prefabs/Registry/" + data.id;
        // The asset path is built from the data id, so each id needs a matching prefab under
        // Resources.
        var go = Instantiate(Resources.Load<GameObject>(path));
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.back * 3 + Vector3.right * data.registryOffsetX;

        shape = go.GetComponent<RageSpline>();
        // The starting fill is the back colour; RenderAtOffset later blends it toward the fore
        // colour by distance.
        shape.fillColor1 = data.unlocked ? unlockedBackColor : backColor;
        shape.RefreshMesh();

        shapeAlpha = 1.0f;
    }

    public void LoadRig(bool shouldFadeToRig) {
        if (daldedorRig != null) {
            if (OnRigLoaded != null)
                OnRigLoaded(this);
            return;
        }

        // The rig sits at a different depth than the silhouette (1 versus 3 units along back) and
        // starts inactive, so the silhouette stays visible until FadeToRig.
        daldedorRig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(daldedorData, transform, LoadableScene.Registry);
        daldedorRig.transform.localPosition = Vector3.back * 1 + Vector3.right * daldedorData.registryOffsetX;
        daldedorRig.HideShadow();
        daldedorRig.gameObject.SetActive(false);


        if (shouldFadeToRig) {
            FadeToRig(false);
        }

        // The event is delayed 0.1 s, which spaces out the manager's chain of loads.
        DOVirtual.DelayedCall(0.1f, RigLoaded);
    }

    void RigLoaded() {
        if (OnRigLoaded != null)
            OnRigLoaded(this);
    }

    /// <summary>
    /// Shows the rig at once and tweens shapeAlpha to 0 over 0.5 s; the alpha reaches the mesh only
    /// through RenderAtOffset, so the fade is visible only while that keeps being called.
    /// </summary>
    public void FadeToRig(bool shouldCelebrate) {
        daldedorRig.gameObject.SetActive(true);
        DOVirtual.Float(1.0f, 0, 0.5f, UpdateFadeToRig).SetEase(Ease.InOutQuad).OnComplete(() => { FadeToRigComplete(shouldCelebrate); });
    }

    void UpdateFadeToRig(float value) {
        shapeAlpha = value;
    }

    void FadeToRigComplete(bool shouldCelebrate) {
        // Turning the silhouette off also stops RenderAtOffset from recolouring it.
        shape.gameObject.SetActive(false);
        if (shouldCelebrate)
            daldedorRig.CelebrateRegistry();
        else
            daldedorRig.Idle(false);
    }


    /// <summary>
    /// Restores the silhouette at full alpha, so the spot looks as it did before LoadRig.
    /// </summary>
    public void UnloadRig() {
        if (daldedorRig == null)
            return;

        Destroy(daldedorRig.gameObject);
        daldedorRig = null;
        shape.gameObject.SetActive(true);
        shapeAlpha = 1.0f;
    }

    /// <summary>
    /// Offsets of 3 or more hide the spot. Within the first slot, position and scale interpolate
    /// linearly; each further slot i adds xOffset times 0.6^i and another 0.6 factor. E.g. 1.5
    /// gives x = 900 + 900·0.6·0.5 = 1170, scale = 0.6·0.8 = 0.48, z = 10.
    /// </summary>
    public void RenderAtOffset(float rawOffset) {
        var absOffset = Mathf.Abs(rawOffset);
        gameObject.SetActive(absOffset < 3);
        if (absOffset >= 3)
            return;

        var position = Vector3.zero;
        var scale = 1.0f;

        if (absOffset < 1.0f) {
            position.x += xOffset * (absOffset / 1.0f);
            position.z = 0;
            scale = 1 - (1 - scaleOffset) * (absOffset / 1.0f);
        } else {
            position.x += xOffset;
            position.z += zOffset;
            scale = scaleOffset;
        }

        for (var i = 1; i < absOffset; i++) {
            var theScale = Mathf.Pow(scaleOffset, i);

            if (absOffset > i && absOffset < i + 1) {
                var t = (absOffset - i) / 1.0f;
                position.x += xOffset * theScale * t;
                scale *= 1 - (1 - scaleOffset) * t;
            } else {
                position.x += xOffset * theScale;
                scale *= scaleOffset;
            }

            position.z += zOffset;
        }

        // Raises the spot along a cosine curve so outer slots sit higher; at x = 450 the lift is
        // about 60 units.
        position.y = (1 - Mathf.Cos(position.x / 1000)) * 600;

        // Near the centre, scale is eased toward 1 by a quarter cosine: at offset 0.25, x = 225
        // and the linear 0.9 becomes about 0.97, which flattens the size change as a spot arrives.
        if (position.x < 450) {
            var linearScale = scale;
            scale = Mathf.Cos(position.x / 450 * Mathf.PI / 2) * (1 - linearScale) + linearScale;
        }

        // Mirrors the layout so that negative offsets sit to the left.
        if (rawOffset < 0)
            position.x *= -1;

        transform.localPosition = position;
        transform.localScale = Vector3.one * scale;

        if (absOffset < 3 && shape.gameObject.activeSelf) {
            // The colour blend is offset/4, so at offset 2 the fill is halfway from the fore
            // colour to the back colour.
            var t = Mathf.Clamp01(absOffset / 4);
            var foreColor = daldedorData.unlocked ? unlockedForeColor : this.foreColor;
            var backColor = daldedorData.unlocked ? unlockedBackColor : this.backColor;
            shape.fillColor1 = CuriousUtilities.WithAlpha(Color.Lerp(foreColor, backColor, t), shapeAlpha);
            shape.RefreshMesh();
        }

    }

}

/*
 * Hosts one creature rig at a spot in the scene. LoadDaldedor checks the spot's exclusion list,
 * size limit and facing rules, asks DaldedorLoader for a rig, picks a facing and sizes a tap
 * collider; UnloadDaldedor removes all of that again. The tk2dUIItem added in Awake sends taps to
 * HandleDown, which logs an analytics action. It then either plays the rig's celebration or, with
 * Left Shift held, steps a review cycle through every DaldedorID in both facings. The rig, data
 * and collider fields are set together on load and cleared together on unload.
 */
using UnityEngine;
using System.Collections.Generic;

public class DaldedorSpot : MonoBehaviour
{
    public DaldedorDirection allowDirection;
    public DaldedorSize maxSize = DaldedorSize.Large;
    public List<DaldedorID> excludeDaldedor;

    /// <summary>
    /// Facing used by the review cycle; each creature is shown facing Left first, then Right.
    /// </summary>
    private DaldedorDirection reviewDirection = DaldedorDirection.Left;

    public tk2dUIItem button { get; private set; }

    [HideInInspector]
    public DaldedorRig daldedorRig;
    private DaldedorData daldedorData;
    private CircleCollider2D circleCollider;

    /// <summary>
    /// False until the first ReviewNextDaldedor call, so that call shows reviewDaldedor's starting
    /// value instead of advancing past it.
    /// </summary>
    private bool reviewing;
    private DaldedorID reviewDaldedor;

    #region Monobehaviour

    private void Awake()
    {
        button = gameObject.AddComponent<tk2dUIItem>();
        button.OnDown += HandleDown;
    }

    /// <summary>
    /// Does nothing when no rig is loaded; otherwise destroys the rig object and the collider that
    /// LoadDaldedor added, then clears all three fields so the next load starts fresh.
    /// </summary>
    public void UnloadDaldedor()
    {
        if (daldedorRig == null)
        {
            return;
        }

        Destroy(daldedorRig.gameObject);
        Destroy(circleCollider);

        daldedorRig = null;
        circleCollider = null;
        daldedorData = null;
    }

    /// <summary>
    /// Returns false and loads nothing in any of these cases: the creature is excluded; it is
    /// larger than maxSize (compared by enum order); it must face Right but does not allow
    /// flipping; or it is forced to a facing the spot forbids. For example, allowDirection Left
    /// with forceDirection Right is rejected. It does not unload a previous rig and adds a new
    /// collider each time, so ReviewNextDaldedor unloads first.
    /// </summary>
    public bool LoadDaldedor(DaldedorData daldedorData, DaldedorDirection forceDirection = DaldedorDirection.Both)
    {
        if (excludeDaldedor.Contains(daldedorData.id))
        {
            return false;
        }

        if (this.maxSize < daldedorData.size)
        {
            return false;
        }

        if (allowDirection == DaldedorDirection.Right && !daldedorData.allowFlip)
        {
            return false;
        }

        if (forceDirection == DaldedorDirection.Right && !daldedorData.allowFlip)
        {
            return false;
        }

        if (allowDirection != DaldedorDirection.Both && forceDirection != DaldedorDirection.Both && forceDirection != allowDirection)
        {
            return false;
        }

        daldedorRig = DaldedorLoader.Instance.LoadDaldedorRigIntoParent(daldedorData, this.transform, LoaderManager.Instance.currentScene);

        // The rig can flip Right only when the spot is not Left-only and the creature allows
        // flipping. With allowDirection and forceDirection both set to Both, a coin flip decides.
        // Right in either forces the flip, and forceDirection Left keeps the facing the rig was
        // loaded with.
        bool allowFlip = allowDirection != DaldedorDirection.Left && daldedorData.allowFlip;
        if (allowFlip && forceDirection != DaldedorDirection.Left)
        {
            if (allowDirection == DaldedorDirection.Right || Random.value > .5f || forceDirection == DaldedorDirection.Right)
            {
                daldedorRig.SetDirection(DaldedorDirection.Right);
            }
        }

        // The radius is half the creature's size value scaled by roomScale, and the offset lifts
        // the circle by its radius so its bottom touches the spot. Example: a size value of 400
        // and a roomScale of 0.5 give radius 100, a circle spanning 0 to 200 above the spot.
        circleCollider = gameObject.AddComponent<CircleCollider2D>();
        circleCollider.radius = (int)daldedorData.size * daldedorData.roomScale * .5f;
        circleCollider.offset = Vector2.up * circleCollider.radius;

        // A random start time keeps several idle creatures from animating in step.
        daldedorRig.Idle(randomizeStartTime: true);

        this.daldedorData = daldedorData;
        return true;
    }

    /// <summary>
    /// Uses daldedorData and daldedorRig, so it expects a loaded creature.
    /// </summary>
    private void HandleDown()
    {
        var parameters = new Dictionary<string, object>();
        parameters.Add("Scene", LoaderManager.Instance.currentScene.ToString());
        parameters.Add("Daldedor", daldedorData.name);
        AnalyticsManager.TrackAction("DaldedorTapped", parameters);

        // Left Shift turns a tap into a review step instead of a celebration.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            ReviewNextDaldedor();
        }
        else
        {
            daldedorRig.Celebrate();
        }
    }

    /// <summary>
    /// Each call unloads, then advances. Left becomes Right for the same creature, and Right moves
    /// to the next id facing Left, wrapping past the last id back to 0. A rejected load recurses
    /// straight into the next step, so facings and creatures the spot cannot take are skipped.
    /// </summary>
    public void ReviewNextDaldedor()
    {
        UnloadDaldedor();

        bool loaded = false;

        if (reviewing)
        {
            // Repeating
            if (reviewDirection == DaldedorDirection.Left)
            {
                reviewDirection = DaldedorDirection.Right;
            }
            else
            {
                int newID = (int)reviewDaldedor;
                newID++;
                // Wraps by the count of enum names; for example, with 20 ids, 19 + 1 becomes 0.
                newID %= System.Enum.GetNames(typeof(DaldedorID)).Length;
                reviewDaldedor = (DaldedorID)newID;
                reviewDirection = DaldedorDirection.Left;
            }
        }

        loaded = LoadDaldedor(DaldedorData.DataForDaldedor(reviewDaldedor), reviewDirection);
        reviewing = true;

        if (!loaded)
        {
            ReviewNextDaldedor();
        }

        // Frees assets left without references by the destroyed rig.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Editor markers: a base bar, a blue half-bar for an allowed Left facing and a red one for
    /// Right, one colored bar for each size tier up to maxSize at fixed heights, and a wide bar for
    /// the loaded creature.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white * 2;
        Gizmos.DrawCube(transform.position, new Vector3(200, 8, 0));
        Gizmos.color = Color.blue * 2;
        if (allowDirection == DaldedorDirection.Left || allowDirection == DaldedorDirection.Both)
        {
            Gizmos.DrawCube(transform.position + Vector3.left * 50, new Vector3(100, 4, 0));
        }

        Gizmos.color = Color.red * 2;
        if (allowDirection == DaldedorDirection.Right || allowDirection == DaldedorDirection.Both)
        {
            Gizmos.DrawCube(transform.position + Vector3.right * 50, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.TinyMedium)
        {
            Gizmos.color = Color.red * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 200, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.Short)
        {
            Gizmos.color = Color.magenta * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 270, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.Medium)
        {
            Gizmos.color = Color.yellow * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 340, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.Tall)
        {
            Gizmos.color = Color.green * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 400, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.Large)
        {
            Gizmos.color = Color.cyan * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 470, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.Giant)
        {
            Gizmos.color = Color.blue * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 580, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.Titantic)
        {
            Gizmos.color = Color.black * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 700, new Vector3(100, 4, 0));
        }

        if (maxSize >= DaldedorSize.Gigantic)
        {
            Gizmos.color = Color.white * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * 1370, new Vector3(100, 4, 0));
        }

        // Marks the loaded creature's numeric size as a height above the spot, without the
        // roomScale that the collider applies.
        if (daldedorRig != null)
        {
            Gizmos.color = Color.white * 2;
            Gizmos.DrawCube(transform.position + Vector3.up * (int)daldedorData.size, new Vector3(300, 2, 0));
        }
    }

    #endregion
}

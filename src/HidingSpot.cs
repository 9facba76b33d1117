/*
 * Marks a place where a character can hide. excludeList names ids that FlashlightGame must never
 * place here. Awake hides a placeholder sprite, and ApplyCompOffset shifts a placed character's
 * rig by a fixed offset chosen by its name.
 */
using UnityEngine;

public class HidingSpot : MonoBehaviour 
{

	/// <summary>
	/// Checked by both FlashlightGame placement paths: GetRandomHidingSpotForDaldedor skips the
	/// spot, and LoadDaldedor drops these ids from its candidates.
	/// </summary>
	public DaldedorID_Flashlight[] excludeList;

	void Awake()
	{
        // GetComponentInChildren also searches this object, so a SpriteRenderer on the spot itself
        // would deactivate the whole spot.
        SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();

		if (spriteRenderer)
		{
            spriteRenderer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Picks the offset by the character's object name; names not listed get zero. The x is
	/// mirrored for right-facing rigs, so an entry of (-29, 52, 0) becomes (29, 52, 0).
	/// </summary>
	public void ApplyCompOffset(Daldedor_Flashlight daldedor)
	{
        Vector3 offset = Vector3.zero;

        switch (daldedor.name) 
        {
            case "AlolanRaichu":
                offset = new Vector3(-29f, 52f, 0f);
                break;
            case "AlolanSandshrew":
                offset = new Vector3(-4f, 138f, 0f);
                break;
            case "AlolanVulpix":
                offset = new Vector3(-3f, 232f, 0f);
                break;
            case "Bounsweet":
                offset = new Vector3(-24f, 306f, 0f);
                break;
            case "Chikorita":
                offset = new Vector3(4f, 162f, 0f);
                break;
            case "Cleffa":
                offset = new Vector3(-49f, 288f, 0f);
                break;
            case "Combee":
                offset = new Vector3(-79f, 316f, 0f);
                break;
            case "Eevee":
                offset = new Vector3(-40f, 289f, 0f);
                break;
            case "Elekid":
                offset = new Vector3(-53f, 195f, 0f);
                break;
            case "Fennekin":
                offset = new Vector3(9f, 238f, 0f);
                break;
            case "Grubbin":
                offset = new Vector3(-30f, 312f, 0f);
                break;
            case "Hoothoot":
                offset = new Vector3(-69f, 198f, 0f);
                break;
            case "Hoppip":
                offset = new Vector3(-51f, 295f, 0f);
                break;
            case "Komala":
                offset = new Vector3(-27f, 273f, 0f);
                break;
            case "Litten":
                offset = new Vector3(-41f, 278f, 0f);
                break;
            case "Magby":
                offset = new Vector3(-58f, 137f, 0f);
                break;
            case "Meowth":
                offset = new Vector3(-53f, 245f, 0f);
                break;
            case "Pikachu":
                offset = new Vector3(-17f, 289f, 0f);
                break;
            case "Rockruff":
                offset = new Vector3(-16f, 258f, 0f);
                break;
            case "Rowlet":
                offset = new Vector3(-68f, 293f, 0f);
                break;
            case "Salandit":
                offset = new Vector3(25f, 285f, 0f);
                break;
            case "Smeargle":
                offset = new Vector3(0f, 4f, 0f);
                break;
            case "Snubbull":
                offset = new Vector3(-42f, 165f, 0f);
                break;
            case "Torchic":
                offset = new Vector3(-41f, 260f, 0f);
                break;
            case "Treecko":
                offset = new Vector3(28f, 251f, 0f);
                break;
            case "Turtwig":
                offset = new Vector3(-47f, 303f, 0f);
                break;
            case "ZygardeCore":
                offset = new Vector3(-27f, 317f, 0f);
                break;
        }
	
		if (daldedor.rig.facingDirection == DaldedorDirection.Right)
			offset.x = -offset.x;
			
		// The offset is added to the current local position, so each call moves the rig again.
		// Call it once per Load.
		daldedor.rig.transform.localPosition += offset;
	}


}

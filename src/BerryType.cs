/*
 * Hands out berry kinds either uniformly at random or by drawing from a shared pool without
 * replacement. A lazily created single instance holds that pool, which the draw method refills
 * through ResetBerryList whenever it is empty, so after every kind is drawn once the cycle starts
 * over.
 */
using System.Collections.Generic;
using UnityEngine;

public class BerryType {

    #region Berry Types
    public enum BerryTypes
    {
        Bluk,
        Leppa,
        Lum,
        Oran,
        Pecha,
        Razz,
        Sitrus
    }
    #endregion

    private static BerryType instance;

    /// <summary>
    /// Names not yet drawn; starts empty and is filled on the first pooled draw.
    /// </summary>
    private List<string> berryList = new List<string>();

    #region Properties
    public static BerryType Instance { 
        get
        {
            if (instance == null)
            {
                instance = new BerryType();
            }

            return instance;
        }
        set
        {

        }
    }
    #endregion

    #region Functions
    public void ResetBerryList ()
    {
        berryList.Clear();
        // Refills with every enum name in declaration order, seven in all.
        for (int i = 0; i < System.Enum.GetNames(typeof(BerryTypes)).Length; i++)
        {
            berryList.Add(System.Enum.GetNames(typeof(BerryTypes))[i]);
        }
    }

    public BerryTypes GenerateRandomBerryType (bool isFromList = false, string useBerryType = "")
    {
        var berryType = BerryTypes.Bluk;

        var index = 0;

        if (isFromList)
        {
            if (berryList.Count <= 0)
            {
                ResetBerryList();
            }

            // A requested name is honoured only while still in the pool; otherwise a random
            // remaining name is drawn.
            if (useBerryType != string.Empty && berryList.Contains(useBerryType))
            {
                berryType = (BerryTypes)System.Enum.Parse(typeof(BerryTypes), useBerryType);
                berryList.Remove(berryType.ToString());
            }
            else
            {
                // The integer Random.Range excludes its maximum, so with 7 names left the index is
                // 0 to 6.
                index = Random.Range(0, berryList.Count);
                berryType = (BerryTypes)System.Enum.Parse(typeof(BerryTypes), berryList[index]);
                berryList.Remove(berryList[index]);
            }
            
        }
        else
        {
            // Ignores the pool entirely, so the same kind can repeat.
            index = Random.Range(0, System.Enum.GetNames(typeof(BerryTypes)).Length);
            berryType = (BerryTypes)System.Enum.Parse(typeof(BerryTypes), System.Enum.GetNames(typeof(BerryTypes))[index]);
        }

        return berryType;
    }
    #endregion

}

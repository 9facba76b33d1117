/*
 * Tracks which creatures are unlocked, saving each as a PlayerPrefs flag keyed by the id name plus
 * "-Unlocked", and keeps a hatch pool for random picks. Setup runs lazily on first use: it reads
 * the saved flags, fills the pool, refills it when empty and unlocks each startUnlocked creature.
 * Ids not allowed on the current platform are skipped throughout. A separate PlayerPrefs flag
 * records whether the all-unlocked announcement has been shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DaldedorUnlocks
{
    private static List<DaldedorID> unlockedDaldedor;
    private static bool setupComplete;

    /// <summary>
    /// Hatch pool: hatchable ids allowed on this platform, minus those already unlocked, unless
    /// every one was unlocked and the pool was refilled.
    /// </summary>
    private static Randomizer daldedorToHatch;

    #region Public Methods

    private static void Setup()
    {
        if (setupComplete)
        {
            return;
        }

        // Set before the work because UnlockDaldedor, called below, calls Setup again.
        setupComplete = true;
        daldedorToHatch = new Randomizer();
        RepopulateDaldedorToHatch();

        var ids = Enum.GetValues(typeof(DaldedorID));

        // Saved flags are read only while the list is still null; each id comes from casting a
        // loop index from 0 to count-1.
        if (unlockedDaldedor == null)
        {
            unlockedDaldedor = new List<DaldedorID>();

            for (var i = 0; i < ids.Length; i++)
            {
                var id = (DaldedorID)i;
                if (!DaldedorData.AllowedOnThisPlatform(id))
                {
                    continue;
                }

                var key = KeyForDaldedor(id);
                var isUnlocked = PlayerPrefs.GetInt(key, 0) == 1;
                if (isUnlocked)
                {
                    unlockedDaldedor.Add(id);
                    daldedorToHatch.RemoveObject(id);
                }
            }
        }

        // If every hatchable creature is already unlocked, the pool is refilled so
        // RandomDaldedorToHatch always has something to pick.
        if (daldedorToHatch.NumObjects() == 0)
        {
            RepopulateDaldedorToHatch();
        }

        // startUnlocked creatures go through UnlockDaldedor, which saves their flag and raises the
        // unlock event only the first time; on later runs they load as unlocked above and
        // UnlockDaldedor returns at its duplicate check.
        for (var i = 0; i < ids.Length; i++)
        {
            var id = (DaldedorID)i;
            var data = DaldedorData.DataForDaldedor(id);
            if (data.AllowedOnThisPlatform() && data.startUnlocked)
            {
                UnlockDaldedor(id);
                daldedorToHatch.RemoveObject(id);
            }
        }
    }

    private static void RepopulateDaldedorToHatch()
    {
        var ids = Enum.GetValues(typeof(DaldedorID));

        for (var i = 0; i < ids.Length; i++)
        {
            var id = (DaldedorID)i;
            var data = DaldedorData.DataForDaldedor(id);
            if (data.allowHatch && data.AllowedOnThisPlatform())
            {
                daldedorToHatch.AddObject(id);
            }
        }
    }

    /// <summary>
    /// Ignores ids not allowed on this platform and ids already unlocked. A new unlock is saved at
    /// once and leaves the hatch pool, which is refilled if that empties it. EventController is
    /// then notified.
    /// </summary>
    public static void UnlockDaldedor(DaldedorID id)
    {
        if (!DaldedorData.AllowedOnThisPlatform(id))
        {
            return;
        }

        Setup();

        if (unlockedDaldedor.Contains(id))
        {
            return;
        }

        unlockedDaldedor.Add(id);
        string key = KeyForDaldedor(id);
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();

        daldedorToHatch.RemoveObject(id);
        if (daldedorToHatch.NumObjects() <= 0)
        {
            RepopulateDaldedorToHatch();
        }

        EventController.Instance.DaldedorUnlocked();
    }

    private static string KeyForDaldedor(DaldedorID id)
    {
        return id.ToString() + "-Unlocked";
    }

    /// <summary>
    /// Returns the cached list itself, not a copy, so a caller that changes it changes the unlocked
    /// set held in memory.
    /// </summary>
    public static List<DaldedorID> GetUnlockedDaldedor()
    {
        Setup();
        return unlockedDaldedor;
    }

    public static bool IsDaldedorUnlocked(DaldedorID id)
    {
        Setup();
        return unlockedDaldedor.Contains(id);
    }

    /// <summary>
    /// True when every id allowed on this platform is unlocked; ids not allowed are not counted.
    /// </summary>
    public static bool IsAllDaldedorUnlocked()
    {
        var ids = Enum.GetValues(typeof(DaldedorID));

        for (var i = 0; i < ids.Length; i++)
        {
            var id = (DaldedorID)i;
            if (!DaldedorData.AllowedOnThisPlatform(id))
            {
                continue;
            }

            bool isUnlocked = IsDaldedorUnlocked(id);
            if (!isUnlocked)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Picks from the pool, which Setup and UnlockDaldedor refill whenever it becomes empty.
    /// </summary>
    public static DaldedorData RandomDaldedorToHatch()
    {
        Setup();
        DaldedorID id = (DaldedorID)daldedorToHatch.RandomObject();
        return DaldedorData.DataForDaldedor(id);
    }


    /// <summary>
    /// True only once everything is unlocked and AnnouncedAllUnlocked has not yet been called; call
    /// that after showing the announcement so it is not shown again.
    /// </summary>
    public static bool ShouldAnnounceAllUnlocked()
    {
        if (IsAllDaldedorUnlocked())
        {
            bool wasAnnounced = PlayerPrefs.GetInt("AnnouncedAllUnlocked", 0) == 1;
            if (!wasAnnounced)
            {
                return true;
            }
        }

        return false;
    }

    public static void AnnouncedAllUnlocked()
    {
        PlayerPrefs.SetInt("AnnouncedAllUnlocked", 1);
        PlayerPrefs.Save();
    }

    #endregion
}

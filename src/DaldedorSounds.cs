/*
 * Plays one of five general positive voice lines at random through BraviRix. The Randomizer is
 * built on the first call and then shared statically by all later callers.
 */
using UnityEngine;

public class DaldedorSounds : MonoBehaviour
{
    /// <summary>
    /// Shared by all callers and null until the first call to PlayRandomPositiveVO.
    /// </summary>
    static Randomizer randomPositiveVO; 
    
    public static void PlayRandomPositiveVO()
    {
        SetupPositiveVO();

        string randomSoundName = randomPositiveVO.RandomString();

        BraviRix.instance.PlayVO(randomSoundName, BraviRixVO.All);
    }

    static void SetupPositiveVO()
    {
        // The early return means the list of lines is built only once.
        if(randomPositiveVO != null) return;

        randomPositiveVO = new Randomizer();
        randomPositiveVO.AddString("general_01");
        randomPositiveVO.AddString("general_02");
        randomPositiveVO.AddString("general_03");
        randomPositiveVO.AddString("general_04");
        randomPositiveVO.AddString("general_05");
    }
}

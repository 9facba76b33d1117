/*
 * When the tunes game starts, runs the base start step, then plays the music_03 voice-over, shows
 * Daldedor and calls the song's FallIn.
 */
using UnityEngine;
using DG.Tweening;
using BraviRixLib;

public class UIManager_Tunes : UIManager_Game
{
    protected override void SetupContent()
    {
        base.SetupContent();
    }

    protected override void StartContent()
    {
        base.StartContent();

        BraviRix.instance.PlayVO("music_03", BraviRixVO.Game_Tunes);
        TunesGame.ShowDaldedor(true);
        TunesGame.song.FallIn();
    }
}

/*
 * Flips one shared mute flag and sets the global listener volume to 0 or 1 to match, within a
 * one-frame coroutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// BGMとSEのミュート切り替え
/// </summary>
public class BGM_SE_MuteManagement
{
    public static bool Muted = false;

    //全部の音のミュートを切り替える
    public static IEnumerator MuteStateChange()
    {
        Muted = !Muted;
        AudioListener.volume = Muted ? 0f : 1f;
        yield return null;
    }
}

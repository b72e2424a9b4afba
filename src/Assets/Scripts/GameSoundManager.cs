using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes a single volume value to the listed audio sources and keeps the last value so other
/// scripts can read it back.
/// </summary>
public class GameSoundManager : MonoBehaviour
{
    [SerializeField] private AudioSource seObject;          //シーンのSEオブジェクトを格納
    [SerializeField] private AudioSource bgmObject;         //シーンのBGMオブジェクトを格納
    [SerializeField] private AudioSource countDownObject;   //カウントダウンオブジェクト
    [SerializeField] private AudioSource gaugeSEObject;     //GaugeSEオブジェクト
    [SerializeField] private List<AudioSource> soundObjectList;      //ソースオブジェクトのListを格納
    private const int S_OBJ_COUNT = 4;
    private float nowVolume;

    void Awake()
    {
        // Start at full volume so GetVolume returns a usable value before any VolumeChange call.
        nowVolume = 1;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //音量を変更する
    public void VolumeChange(float volume)
    {
        // Only sources in soundObjectList are changed; the four single-source fields are affected
        // only if they are also in this list.
        foreach(var s_obj in soundObjectList)
        {
            s_obj.volume = volume;
        }
        nowVolume = volume;
    }

    //音量を返す
    public float GetVolume()
    {
        return nowVolume;
    }
}

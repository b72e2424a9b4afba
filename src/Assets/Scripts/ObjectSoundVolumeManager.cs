using UnityEngine;

public class ObjectSoundVolumeManager : MonoBehaviour
{
    [SerializeField] private AudioSource thisAudioSource;
    private float seVolume;
    private GameSoundManager gameSoundManager;


    // Start is called before the first frame update
    void Start()
    {
        // This needs an object named ScriptsObject with a GameSoundManager on it.
        gameSoundManager = GameObject.Find("ScriptsObject").GetComponent<GameSoundManager>();
        seVolume = gameSoundManager.GetVolume();
        thisAudioSource.volume = seVolume;
    }

    // Update is called once per frame
    void Update()
    {
        // Re-read every frame so volume changes made through VolumeChange also reach this source.
        seVolume = gameSoundManager.GetVolume();
        thisAudioSource.volume = seVolume;
    }
}

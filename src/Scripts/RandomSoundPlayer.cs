using UnityEngine;

public class RandomSoundPlayer : MonoBehaviour
{
    [SerializeField]
    AudioClip[] sounds;
    [SerializeField]
    AudioSource thisAudio;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Played()
    {
        // The int overload excludes the maximum, giving 0 to Length-1; an empty array throws.
        int soundNum = Random.Range(0, sounds.Length);
        thisAudio.PlayOneShot(sounds[soundNum]);
    }
}

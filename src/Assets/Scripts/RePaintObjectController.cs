/*
 * Rotates a repaint item upright on start and removes it as soon as the game is no longer running.
 * Online, the master client sends DestroyFlag, which plays the hit sound only while the game runs
 * and destroys the object across the network. Offline, the object is destroyed locally and
 * OnDestroy plays the sound under the same condition.
 */
using UnityEngine;

public class RePaintObjectController : MonoBehaviour
{
    private AudioSource hitSE_audioS;

    // Start is called before the first frame update
    void Start()
    {
        transform.eulerAngles = new Vector3(-90f, 0f, 0f);
        hitSE_audioS = GameObject.Find("SoundObjects/RePaintSEObject").GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (VariableScripts.GameStart == false)
        {
            if (PhotonNetwork.connected)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    // The RPC targets the master client, so the network destroy is carried out
                    // there.
                    GetComponent<PhotonView>().RPC("DestroyFlag",PhotonTargets.MasterClient);
                }
            }
            else
            {
                Offline_DestroyFlag();
            }
            
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    [PunRPC]
    void DestroyFlag()
    {
        if (VariableScripts.GameStart && hitSE_audioS != null)
        {
            hitSE_audioS.Play();
        }
        PhotonNetwork.Destroy(gameObject);
    }

    void Offline_DestroyFlag()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if(PhotonNetwork.connected == false)
        {
            if (VariableScripts.GameStart && hitSE_audioS != null)
            {
                hitSE_audioS.Play();
            }
            Destroy(gameObject);
        }
    }

}

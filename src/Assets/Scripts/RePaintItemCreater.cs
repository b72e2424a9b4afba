/*
 * Spawns a repaint item at a random point on the field, at most one every five seconds, while the
 * game runs, GameTime is 30 or less, and spawning is enabled. Online, only the master client
 * spawns, through PhotonNetwork.Instantiate; offline, the serialized prefab is instantiated
 * locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RePaintItemCreater : MonoBehaviour
{
    [SerializeField]
    private GameObject rePaintObj;

    private float time = 0;
    private const float DELAY = 5f;
    GameObject prefab_rePaintObj_obj;
    /// <summary>
    /// Stays set for the whole DELAY wait of a coroutine so Update starts no second one, and is
    /// cleared as soon as the game stops.
    /// </summary>
    bool create_bool;
    // Start is called before the first frame update
    void Start()
    {
        time = 0;
        prefab_rePaintObj_obj = null;
        create_bool = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (VariableScripts.GameStart && VariableScripts.GameTime <= 30f && !create_bool && VariableScripts.RePaintObjCreateEnabled_bool)
        {
            if (PhotonNetwork.connected)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    StartCoroutine(Create());
                }
            }
            else
            {
                StartCoroutine(Offline_Create());
            }
        }

        if (VariableScripts.GameStart == false)
        {
            create_bool = false;
        }
    }

    IEnumerator Create()
    {
        create_bool = true;
        // X is drawn from -7.5 to 7.5 and Z from -4.5 to 4.5, at height 0.
        float rePaintCreatePosX = Random.Range(-7.5f, 7.5f);
        float rePaintCreatePosZ = Random.Range(-4.5f, 4.5f);

        prefab_rePaintObj_obj = PhotonNetwork.Instantiate("RePaintObject", new Vector3(rePaintCreatePosX, 0, rePaintCreatePosZ), Quaternion.identity, 0);
        yield return new WaitForSeconds(DELAY);
        create_bool = false;
    }
    IEnumerator Offline_Create()
    {
        create_bool = true;
        float rePaintCreatePosX = Random.Range(-7.5f, 7.5f);
        float rePaintCreatePosZ = Random.Range(-4.5f, 4.5f);

        prefab_rePaintObj_obj = Instantiate(rePaintObj, new Vector3(rePaintCreatePosX, 0, rePaintCreatePosZ), Quaternion.identity);
        yield return new WaitForSeconds(DELAY);
        create_bool = false;
    }

}

/*
 * Tracks the two players' voice objects and keeps its own copy of each player's enabled and
 * created flags. Update rescans the "VoiceObject" tag until two objects have been seen, and
 * GetVoiceObject sorts them by PhotonView PlayerId into First and Second slots, copying their
 * flags. VoiceEnabled inverts the local player's flag and pushes it to the matching
 * VoiceChatInfomation. VoiceChatStates hands the cached pair to VoiceChatBtn, while the _F and _S
 * variants read the objects live. Photon join and leave callbacks reset the count so scanning
 * starts again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VoiceChatManager : MonoBehaviour
{
    /// <summary>
    /// Number of voice objects found by the last Update scan; once it reaches 2 Update stops
    /// searching, and the Photon callbacks set it back to 0 to restart.
    /// </summary>
    [SerializeField]
    int count;      //ボイスチャットオブジェクトの数

    //変数宣言
    GameObject[] voiceChatObjectList;
    GameObject voiceChatObject_First;
    GameObject voiceChatObject_Second;
    AudioSource voiceChatObjectAudio_First;
    AudioSource voiceChatObjectAudio_Second;
    VoiceChatInfomation voiceChatInfomation_First;
    VoiceChatInfomation voiceChatInfomation_Second;

    bool isMaster;

    /// <summary>
    /// Cached copies taken from the voice objects in GetVoiceObject and changed by VoiceEnabled;
    /// between scans they can differ from the objects' live values.
    /// </summary>
    bool voiceEnabled_First;
    bool voiceEnabled_Second;

    bool voiceObjectCreated_First;
    bool voiceObjectCreated_Second;

    private PhotonView m_photonView;
    List<PlayerStatus> PlayerStatus;

    int playerID;

    // Start is called before the first frame update
    void Start()
    {
        m_photonView = GetComponent<PhotonView>();
        isMaster = false;
        voiceEnabled_First = false;
        voiceEnabled_Second = false;
        voiceObjectCreated_First = false;
        voiceObjectCreated_Second = false;
        count = 0;
        playerID = 0;
        GetVoiceObject();
    }

    private void Update()
    {
        //2プレイヤーのだったら取得
        if (count < 2 && count != GameObject.FindGameObjectsWithTag("VoiceObject").Length)
        {
            // Example: the first frame finds 1 object, count becomes 1 and GetVoiceObject sorts
            // it; when the second appears count becomes 2 and later frames skip the search. While
            // count is below 2, a drop in the number also triggers a rescan.
            voiceChatObjectList = GameObject.FindGameObjectsWithTag("VoiceObject");
            count = voiceChatObjectList.Length;
            GetVoiceObject();
            Debug.Log("count : " + count);
        }
    }

    /// <summary>
    /// ボイスチャットの切り替え
    /// </summary>
    /// <returns>TreeならTrue、FalseならFalse</returns>
    public bool VoiceEnabled()
    {
        //playerIDによって切り替わるのではなく、マスタークライアントよっ切り替わる
        bool isMaster = PhotonNetwork.isMasterClient;

        // The local isMaster read from Photon hides the field of the same name. The master inverts
        // the First flag and a guest the Second, only when that slot reports created: a master
        // with First enabled writes false to voiceChatInfomation_First and returns false. Without
        // a created object nothing changes and the current flag is returned.
        switch (isMaster)
        {
            case true:
                //マスタークライアントだった場合
                if (isMaster == true)
                {
                    switch (voiceObjectCreated_First)
                    {
                        case true:

                            if (voiceObjectCreated_First == true)
                            {
                                switch (voiceEnabled_First)
                                {
                                    case true:
                                        if (voiceEnabled_First == true)
                                        {
                                            voiceEnabled_First = false;
                                            voiceChatInfomation_First.ChangeEnabled_First(voiceEnabled_First);
                                        }
                                        break;
                                    case false:

                                        voiceEnabled_First = true;
                                        voiceChatInfomation_First.ChangeEnabled_First(voiceEnabled_First);
                                        break;
                                }

                                Debug.Log("VoiceObjectCreated : " + voiceObjectCreated_First);
                                Debug.Log("VoiceObjectEnabled : " + voiceEnabled_First);
                            }
                            break;
                        case false:

                            Debug.Log("失敗してる");
                            break;
                    }
                }
                break;
            case false:

                switch (isMaster)
                {
                    case false:
                        //ゲストクライアントだったら

                        switch (voiceObjectCreated_Second)
                        {
                            case true:

                                if (voiceObjectCreated_Second == true)
                                {
                                    switch (voiceEnabled_Second)
                                    {
                                        case true:
                                            if (voiceEnabled_Second == true)
                                            {
                                                voiceEnabled_Second = false;
                                                voiceChatInfomation_Second.ChangeEnabled_Second(voiceEnabled_Second);
                                            }
                                            break;
                                        case false:

                                            voiceEnabled_Second = true;
                                            voiceChatInfomation_Second.ChangeEnabled_Second(voiceEnabled_Second);
                                            break;
                                    }

                                }
                                break;
                            case false:
                                break;
                        }
                        break;
                }
                break;
        }
        // Returns the flag of the side chosen by the current master status, so the caller sees the
        // value after the toggle.
        return (PhotonNetwork.isMasterClient) ? voiceEnabled_First : voiceEnabled_Second;

    }

    /// <summary>
    /// ボイスチャットの情報を返す
    /// </summary>
    /// <returns> ボイスチャットの2人分の状態</returns>
    public bool[] VoiceChatStates()
    {
        // Built from the cached flags, not read from the objects.
        return new bool[] { voiceEnabled_First , voiceEnabled_Second};
    }

    public bool VoiceChatStates_F()
    {
        // Falls back to false when no First object has been found, so callers cannot tell "off"
        // from "missing".
        bool VCState = false;

        if (voiceChatInfomation_First != null)
        {
            VCState = voiceChatInfomation_First.SendVoiceEnabled_First();
        }
        return VCState;
    }

    public bool VoiceChatStates_S()
    {
        bool VCState = false;

        if (voiceChatInfomation_Second != null)
        {
            VCState = voiceChatInfomation_Second.SendVoiceEnabled_Second();
        }
        return VCState;
    }


    /// <summary>
    /// プレイヤーキャラクタから情報を取得しPlayerIDを取得する
    /// </summary>
    public void GetPlayerCube()
    {
        // The list is rebuilt on each call from root objects of the active scene named
        // "PlayerCube(Clone)", so child objects are not checked. playerID is taken only from the
        // cube this client owns, and only when the local player name matches
        // PLAYER_ATTRIBUTE_PLAYER; otherwise it keeps its previous value.
        PlayerStatus = new List<PlayerStatus>();

        Scene scene;
        scene = new Scene();
        scene = SceneManager.GetSceneByBuildIndex(SceneManager.GetActiveScene().buildIndex);  //現在のシーンを返します。

        GameObject[] objects = scene.GetRootGameObjects();  //シーン直下の全てのオブジェクトを返します。

        foreach (GameObject gameObject in objects)
        {
            //名前が一緒の場合
            if (gameObject.name == "PlayerCube(Clone)")
            {
                PlayerStatus.Add(gameObject.GetComponent<PlayerStatus>());
                if (gameObject.GetComponent<PhotonView>().isMine && PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
                {
                    playerID = gameObject.GetComponent<PhotonView>().PlayerId;
                }
            }
        }
    }

    /// <summary>
    /// ボイスチャットのオブジェクトを取得
    /// </summary>
    private void GetVoiceObject()
    {
        // Only the two GameObject slots are cleared; the info and audio references and the cached
        // flags keep earlier values unless a matching object replaces them. Zero or more than two
        // tagged objects leave both slots empty.
        voiceChatObject_First = null;
        voiceChatObject_Second = null;

        voiceChatObjectList = GameObject.FindGameObjectsWithTag("VoiceObject");

        //ボイスチャットオブジェクトが1つだった場合の初期化
        if (voiceChatObjectList.Length == 1)
        {
            Debug.Log("VoiceChatのPlayerIDは " + voiceChatObjectList[0].GetComponent<PhotonView>().PlayerId + " です。");
            int playerID = voiceChatObjectList[0].GetComponent<PhotonView>().PlayerId;

            // PlayerId Player1P or the literal 2 selects the slot; any other id, including 0, is
            // skipped until a later scan.
            switch (playerID)
            {
                case (int)GameScene.ScratchManager.PlayerKind.Player1P:
                    voiceChatObject_First = voiceChatObjectList[0];
                    voiceChatInfomation_First = voiceChatObject_First.GetComponent<VoiceChatInfomation>();
                    voiceEnabled_First = voiceChatInfomation_First.SendVoiceEnabled_First();
                    voiceObjectCreated_First = voiceChatInfomation_First.SendVoiceobjectCreated_First();
                    Debug.Log("ボイスオブジェクト作成");
                    voiceChatObjectAudio_First = voiceChatObject_First.GetComponent<AudioSource>();
                    break;
                case 2:
                    voiceChatObject_Second = voiceChatObjectList[0];
                    voiceChatInfomation_Second = voiceChatObject_Second.GetComponent<VoiceChatInfomation>();
                    voiceEnabled_Second = voiceChatInfomation_Second.SendVoiceEnabled_Second();
                    voiceObjectCreated_Second = voiceChatInfomation_Second.SendVoiceobjectCreated_Second();
                    voiceChatObjectAudio_Second = voiceChatObject_Second.GetComponent<AudioSource>();
                    break;
            }



            // These logs show the First flags even when the single object went to the Second slot.
            Debug.Log("VoiceObjectCreated : " + voiceObjectCreated_First);
            Debug.Log("VoiceObjectEnabled : " + voiceEnabled_First);
        }
        //ボイスチャットオブジェクトが2つあった場合
        else if (voiceChatObjectList.Length == 2)
        {
            //それぞれの初期化
            foreach (var voiceChatObject in voiceChatObjectList)
            {
                // If both objects report the same PlayerId, the one later in the search result
                // takes the slot.
                switch (voiceChatObject.GetComponent<PhotonView>().PlayerId)
                {
                    case (int)GameScene.ScratchManager.PlayerKind.Player1P:
                        voiceChatObject_First = voiceChatObject;
                        voiceChatInfomation_First = voiceChatObject_First.GetComponent<VoiceChatInfomation>();
                        voiceEnabled_First = voiceChatInfomation_First.SendVoiceEnabled_First();
                        voiceObjectCreated_First = voiceChatInfomation_First.SendVoiceobjectCreated_First();
                        Debug.Log("ボイスオブジェクト作成");
                        voiceChatObjectAudio_First = voiceChatObject_First.GetComponent<AudioSource>();
                        break;
                    case (int)GameScene.ScratchManager.PlayerKind.Player2P:
                        voiceChatObject_Second = voiceChatObject;
                        voiceChatInfomation_Second = voiceChatObject_Second.GetComponent<VoiceChatInfomation>();
                        voiceEnabled_Second = voiceChatInfomation_Second.SendVoiceEnabled_Second();
                        voiceObjectCreated_Second = voiceChatInfomation_Second.SendVoiceobjectCreated_Second();
                        voiceChatObjectAudio_Second = voiceChatObject_Second.GetComponent<AudioSource>();
                        break;
                }
            }

        }
    }

    private void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        //プレイヤー1が入ってきたら初期化する
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            // With count at 0, Update rescans as soon as the tag count is not 0.
            count = 0;

            GetVoiceObject();
        }
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        //プレイヤー1が抜けたら0にして再度カウントする
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            count = 0;

            Debug.Log("0にした");
            // isMaster is set false in Start and not changed elsewhere in this class, so the
            // remaining player's Second flag moves into First before Second is cleared, in step
            // with VoiceChatInfomation moving its object into the 1P slot.
            if (!isMaster)
            {
                voiceEnabled_First = voiceEnabled_Second;
            }
            voiceEnabled_Second = false;
        }
    }

}

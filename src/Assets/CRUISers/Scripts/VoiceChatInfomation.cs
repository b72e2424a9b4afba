/*
 * Holds the voice on/off and "created" flags of one networked voice object and keeps them in step
 * between the two clients through Photon serialization. Awake marks the local client's own object
 * as created and enabled, in the First slot on the master or the Second slot on a guest, then asks
 * VoiceChatBtn to rescan. On each serialization the owner writes the flags and its PhotonView
 * PlayerId; the receiving client then sets this voice source's volume and the game sound volume
 * from the other player's flag. VoiceChatBtn and VoiceChatManager read and change the flags
 * through the getters and ChangeEnabled methods.
 */
using UnityEngine;
using Photon;

public class VoiceChatInfomation : Photon.MonoBehaviour
{

    //宣言

    [SerializeField]
    PhotonVoiceSpeaker photonVoiceSpeaker;
    [SerializeField]
    PhotonView m_photonView;   //"photonView"

    /// <summary>
    /// First holds the master's state and Second the guest's; only the owner's Awake sets them
    /// true, and other copies start false until serialized values arrive.
    /// </summary>
    private bool voiceObjectCreated_First;
    private bool voiceObjectCreated_Second;
    [SerializeField]
    private bool voiceEnabled_First;
    [SerializeField]
    private bool voiceEnabled_Second;

    bool thisCliantMaster;

    //最大、最小、消音の音量を格納
    const float VOLUME_MAX = 1.0f;
    const float VOLUME_MIN = 0.1f;
    const float VOLUME_MUTE = 0.0f;

    GameSoundManager gameSoundManager;
    AudioSource BGM;
    AudioSource thisAudioSource;

    #region Photon
    private PhotonView variableScripts_PhotonView;

    #endregion

    private void Awake()
    {
        // Both lookups need a GameObject named "ScriptsObject", which must also carry the
        // VoiceChatBtn called at the end of Awake.
        variableScripts_PhotonView = GameObject.Find("ScriptsObject").GetComponent<PhotonView>();
        gameSoundManager = GameObject.Find("ScriptsObject").GetComponent<GameSoundManager>();

        //初期化
        voiceObjectCreated_First = false;
        voiceObjectCreated_Second = false;

        voiceEnabled_First = false;
        voiceEnabled_Second = false;

        thisCliantMaster = PhotonNetwork.isMasterClient;

        thisAudioSource = GetComponent<AudioSource>();
        BGM = GameObject.Find("SoundObjects/BGMObject").GetComponent<AudioSource>();

        //マスターだった場合
        if (thisCliantMaster)
        {
            if (m_photonView.isMine)
            {
                voiceObjectCreated_First = true;
                voiceEnabled_First = true;
            }
        }
        //マスターでなかった場合
        else if (!thisCliantMaster && m_photonView.isMine)
        {
            voiceObjectCreated_Second = true;
            voiceEnabled_Second = true;
        }

        // Asking the button component to rescan lets it pick up this object as soon as it exists.
        GameObject.Find("ScriptsObject").GetComponent<VoiceChatBtn>().GetVoiceObject();
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

        // The owner writes and the other client reads, five values in the same order; the received
        // PlayerId overwrites the local PhotonView's, so the receiver sorts this object by the
        // owner's id.
        if (stream.isWriting)   // 送信
        {
            stream.SendNext(voiceObjectCreated_First);
            stream.SendNext(voiceObjectCreated_Second);
            stream.SendNext(voiceEnabled_First);
            stream.SendNext(voiceEnabled_Second);
            stream.SendNext(m_photonView.PlayerId);
        }
        else                    // 受信
        {
            voiceObjectCreated_First = (bool)stream.ReceiveNext();
            voiceObjectCreated_Second = (bool)stream.ReceiveNext();
            voiceEnabled_First = (bool)stream.ReceiveNext();
            voiceEnabled_Second = (bool)stream.ReceiveNext();
            m_photonView.PlayerId = (int)stream.ReceiveNext();
        }

        //プレイヤー同士のボイスチャットの音を下げる
        if (PhotonNetwork.isMasterClient)
        {
            //マスタークライアントの処理
            if (!m_photonView.isMine && voiceObjectCreated_Second)
            {
                //プレイヤー2がアクティブかつ自分以外のプレイヤーの声音源の場合
                bool activeSwitch = voiceEnabled_Second;
                // The writer owns the object and !isMine excludes it, so volumes change only on
                // the receiving client. Example on the master: the guest's object arrives with
                // Second enabled, so the guest's voice plays at 1.0 and the game sound drops to
                // 0.1; with Second off the voice is muted and the game sound returns to 1.0.
                switch (activeSwitch)
                {
                    case true:

                        if (activeSwitch == true)
                        {
                            thisAudioSource.volume = VOLUME_MAX;
                            gameSoundManager.VolumeChange(VOLUME_MIN);

                        }
                        break;
                    case false:

                        thisAudioSource.volume = VOLUME_MUTE;
                        gameSoundManager.VolumeChange(VOLUME_MAX);
                        break;


                }
            }

        }
        else
        {
            //ゲストクライアントの処理

            if (!m_photonView.isMine && voiceObjectCreated_First )
            {

                //プレイヤー1がアクティブかつ自分以外のプレイヤーの声音源の場合
                bool activeSwitch = voiceEnabled_First ;
                // Mirror of the master branch, driven by the master's First flag.
                switch (activeSwitch)
                {

                    case true:

                        if (activeSwitch == true)
                        {
                            thisAudioSource.volume = VOLUME_MAX;
                            gameSoundManager.VolumeChange(VOLUME_MIN);

                        }
                        break;
                    case false:
                        thisAudioSource.volume = VOLUME_MUTE;
                        gameSoundManager.VolumeChange(VOLUME_MAX);
                        break;
                }
            }

        }

    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
    }

    /// <summary>
    /// Renumbering the former 2P object to Player1P and moving its flags into the First slot keeps
    /// SendVoiceEnabled_First pointing at the remaining player; BGM returns to full volume and this
    /// object treats its client as master.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        //プレイヤー1が抜けたらこのオブジェクトをPlayerID2から1に変更する
        //プレイヤー1が抜けたことでマスター権限がプレイヤー2に写るのでこの時点で
        //プレイヤー1と同じ権限となるため、それぞれの変数を初期化する
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            if (m_photonView.PlayerId == (int)GameScene.ScratchManager.PlayerKind.Player2P)
            {
                m_photonView.PlayerId = (int)GameScene.ScratchManager.PlayerKind.Player1P;
                voiceObjectCreated_First = voiceObjectCreated_Second;
                voiceEnabled_First = voiceEnabled_Second;
                voiceEnabled_Second = false;
                voiceObjectCreated_Second = false;
                BGM.volume = VOLUME_MAX;
                thisCliantMaster = true;
            }
        }
    }

    /// <summary>
    /// BGMのボリュームを目標値までLerpする
    /// </summary>
    void BGMVolumeLerp(float end)
    {
        // mover gives the direction and a rate of 2 per unit of deltaTime; the loop repeats inside
        // this one call until the volume reaches or passes end. Example: volume 1, end 0.1,
        // deltaTime 0.02 gives steps of -0.04, stopping after 23 steps at about 0.08, so the
        // result can pass end by up to one step.
        float mover;
        if (BGM.volume > end)
        {
            mover = -2f;
        }
        else
        {
            mover = 2f;
        }

        do
        {
            BGM.volume += Time.deltaTime * mover;
            if (mover == -2f)
            {
                if (BGM.volume <= end)
                {
                    break;
                }
            }
            if (mover == 2f)
            {
                if (BGM.volume >= end)
                {
                    break;
                }
            }

        } while (true);
    }

    void Update()
    {
    }


    /// <summary>
    /// ボイスチャットを送信
    /// </summary>
    /// <returns>enabled</returns>
    public bool SendVoiceEnabled_First()
    {
        return voiceEnabled_First;
    }


    /// <summary>
    /// ボイスチャットを送信
    /// </summary>
    /// <returns>enabled</returns>
    public bool SendVoiceEnabled_Second()
    {
        return voiceEnabled_Second;
    }

    /// <summary>
    /// ボイスオブジェクトの作成状態を送信
    /// </summary>
    /// <returns>created</returns>
    public bool SendVoiceobjectCreated_First()
    {
        return voiceObjectCreated_First;
    }


    /// <summary>
    /// ボイスオブジェクトの作成状態を送信
    /// </summary>
    /// <returns>created</returns>
    public bool SendVoiceobjectCreated_Second()
    {
        return voiceObjectCreated_Second;
    }

    //Trueだったらボイスチャットを有効にする
    public void ChangeEnabled_First(bool enabled)
    {
        // These setters only change the local field; another client receives it through
        // OnPhotonSerializeView, which writes on the owner, and on a non-owner copy the next
        // received value replaces it.
        voiceEnabled_First = enabled;
    }

    public void ChangeEnabled_Second(bool enabled)
    {
        voiceEnabled_Second = enabled;
    }
}

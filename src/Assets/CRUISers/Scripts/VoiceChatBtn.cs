/*
 * Drives the four voice-chat toggle buttons and the two speaker icons of a two-player Photon
 * session, showing each player's voice state in that player's colour or in grey. Start takes the
 * initial states from VoiceChatManager, marks which side is the local player, sets PlayerID and
 * finds the tagged voice objects through GetVoiceObject. Each frame Update polls the
 * VoiceChatInfomation flags chosen by PlayerID and repaints through BtnImageChange only when a
 * flag differs from the last drawn value. ClickedVoiceChatBtn inverts the local player's flag on
 * its voice object. When a player leaves, the disconnect handler can move the 2P voice state into
 * the 1P slot.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//Photonを使用した複数人通話
public class VoiceChatBtn : MonoBehaviour
{
    //変数宣言
    [SerializeField]
    VoiceChatManager voiceChatManager;
    const int BTNNUM = 4;  //ボタンの数
    //ボタンの色
    Color onColor;
    /// <summary>
    /// Grey used for any side whose voice is off; the "on" colours are read per player from
    /// VariableScripts instead.
    /// </summary>
    readonly Color offColor = new Color(0.3f, 0.3f, 0.3f);
    Color onColor_F;
    Color onColor_S;

    #region UIImage
    //UIのボタン
    [SerializeField]
    private Image voiceChatBtn_1P;
    [SerializeField]
    private Image voiceChatBtn_2P;
    [SerializeField]
    private Image voiceChatBtn_1P_OptionCanvs;
    [SerializeField]
    private Image voiceChatBtn_2P_OptionCanvs;

    [SerializeField]
    private Image voicechatYourImage_1P;
    [SerializeField]
    private Image voicechatYourImage_2P;
    [SerializeField]
    private Sprite silencer;
    [SerializeField]
    private Sprite speaker;

    [SerializeField]
    private TMP_Text mineText_1P;

    [SerializeField]
    private TMP_Text mineText_2P;
    #endregion

    Image thisImage;                            // 使われているUIのイメージ
    string thisObjectName;                      // 使われているGameObjectの名前
    AudioSource selectSE;                       // SE再生器

    // 格納用ボタンのリスト
    List<Image> btnImageList;
    /// <summary>
    /// Cached in Start; the disconnect handler sets it true when a guest's label moves to the 1P
    /// side, so later departures are handled as for a master.
    /// </summary>
    bool isMaster; //マスタークライアントならTrue
    bool monitoring_F;  //プレイヤー1
    bool monitoring_S;  //プレイヤー2

    #region Photon

    [SerializeField]
    PhotonView m_photonView;   //"photonView"

    GameObject[] voiceChatObjectList;
    GameObject voiceChatObject_1P;
    GameObject voiceChatObject_2P;
    VoiceChatInfomation VCInfo_1P;
    VoiceChatInfomation VCInfo_2P;

    /// <summary>
    /// Chooses which flags Update and ScratchColorChange poll and which flag ClickedVoiceChatBtn
    /// inverts. It is Player1P on the master and Player2P on a guest whose name matches
    /// PLAYER_ATTRIBUTE_PLAYER; otherwise it keeps its default 0, in which case both flags are
    /// polled and a click inverts nothing.
    /// </summary>
    public int PlayerID;

    bool voiceStatusChange_1P_bool;     //ボイスの状態を変更する判定
    bool voiceStatusChange_2P_bool;     //ボイスの状態を変更する判定
    #endregion

    bool onlyAwake_bool;

    /// <summary>
    /// Last flags drawn by the polling path; comparing against them lets Update repaint only on a
    /// change instead of every frame.
    /// </summary>
    bool reverseChecker_1P_bool;
    bool reverseChecker_2P_bool;
    /// <summary>
    /// Latest known voice state per player, read from the voice objects or set by
    /// ClickedVoiceChatBtn; both are always passed together so one repaint redraws both sides.
    /// </summary>
    bool voiceChat1P_bool;
    bool voiceChat2P_bool;


    void Start()
    {
        isMaster = PhotonNetwork.isMasterClient;
        // The list must exist before any repaint, because the initial colouring and BtnImageChange
        // index it directly: the loop below appends in fixed order, 0 and 1 being the 1P button
        // and its option-canvas copy, 2 and 3 the 2P pair.
        btnImageList = new List<Image>();            // ボタンのリストをインスタンス化

        //変数の初期化
        thisImage = GetComponent<Image>();            //UIのを格納
        thisObjectName = gameObject.name;           // アタッチしているUIの名前を格納

        voiceStatusChange_1P_bool = false;
        voiceStatusChange_2P_bool = false;

        onlyAwake_bool = false;

        reverseChecker_1P_bool = false;
        reverseChecker_2P_bool = false;

        voiceChat1P_bool = false;
        voiceChat2P_bool = false;

        // SE再生器の取得
        selectSE = GameObject.Find("SoundObjects/SEObject").GetComponent<AudioSource>();

        // If these colours are still black here, Update keeps re-reading them until they are not.
        onColor_F = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);  //色の格納
        onColor_S = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);  //色の格納

        // ボタンのリストに各ボタンのImageを追加
        for (int i = 0; i < BTNNUM; i++)
        {
            switch (i)
            {
                case 0:
                    btnImageList.Add(voiceChatBtn_1P);
                    break;
                case 1:
                    btnImageList.Add(voiceChatBtn_1P_OptionCanvs);
                    break;
                case 2:
                    btnImageList.Add(voiceChatBtn_2P);
                    break;
                case 3:
                    btnImageList.Add(voiceChatBtn_2P_OptionCanvs);
                    break;
            }
        }
        //現在のボイスチャットの状態に合わせて表示する
        bool[] voiceChatState = voiceChatManager.VoiceChatStates();
        // The manager's array is [1P enabled, 2P enabled] taken from its cached flags, so the
        // first frame shows what it last scanned rather than a live read of the voice objects.
        if (voiceChatState[0])
        {
            btnImageList[0].color = onColor_F;
            btnImageList[1].color = onColor_F;
            voicechatYourImage_1P.sprite = speaker;
        }
        else
        {
            btnImageList[0].color = offColor;
            btnImageList[1].color = offColor;
            voicechatYourImage_1P.sprite = silencer;
        }
        if (voiceChatState[1])
        {
            btnImageList[2].color = onColor_S;
            btnImageList[3].color = onColor_S;
            voicechatYourImage_2P.sprite = speaker;
        }
        else
        {
            btnImageList[2].color = offColor;
            btnImageList[3].color = offColor;
            voicechatYourImage_2P.sprite = silencer;
        }

        // The master takes the 1P label and ID; a guest takes the 2P label but gets Player2P only
        // when its player name matches.
        if (PhotonNetwork.isMasterClient)
        {
            mineText_1P.text = "You";
            mineText_2P.text = "";
            PlayerID = (int)GameScene.ScratchManager.PlayerKind.Player1P;
        }
        else
        {
            mineText_1P.text = "";
            mineText_2P.text = "You";
            if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
            {
                PlayerID = (int)GameScene.ScratchManager.PlayerKind.Player2P;
            }
        }

        // Scanning first lets the next call act on the found objects; ClickedVoiceChatBtn then
        // inverts the local player's flag once, provided a microphone exists and that player's
        // voice object is found, and repaints.
        GetVoiceObject();
        ClickedVoiceChatBtn();
    }

    void Update()
    {
        // Example: with PlayerID 1 only the 2P flag is re-read; a change from false to true calls
        // BtnImageChange(voiceChat1P_bool, true) and stores true in reverseChecker_2P_bool, so
        // later frames do nothing until it flips again. With 2 only the 1P flag is read, and with
        // 0 both are.
        switch (PlayerID)
        {
            case 0:
                if(VCInfo_1P != null)
                {
                    voiceChat1P_bool = VCInfo_1P.SendVoiceEnabled_First();
                }
                if(VCInfo_2P != null)
                {
                    voiceChat2P_bool = VCInfo_2P.SendVoiceEnabled_Second();
                }
                
                // Both checkers are updated together because one repaint drew both sides.
                if (reverseChecker_1P_bool != voiceChat1P_bool || reverseChecker_2P_bool != voiceChat2P_bool)
                {
                        BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
                        reverseChecker_1P_bool = voiceChat1P_bool;
                        reverseChecker_2P_bool = voiceChat2P_bool;
                }

                break;

            case 1:
                if (VCInfo_2P != null)
                {
                    voiceChat2P_bool = VCInfo_2P.SendVoiceEnabled_Second();
                }

                if (reverseChecker_2P_bool != voiceChat2P_bool)
                {
                    BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
                    reverseChecker_2P_bool = voiceChat2P_bool;
                }
                break;

            case 2:
                if (VCInfo_1P != null)
                {
                    voiceChat1P_bool = VCInfo_1P.SendVoiceEnabled_First();
                }
                if (reverseChecker_1P_bool != voiceChat1P_bool)
                {
                    BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
                    reverseChecker_1P_bool = voiceChat1P_bool;
                }
                break;
        }

        //色変更（いつまでも黒いのはイヤ）
        if (onColor_F == Color.black || onColor_S == Color.black) 
        {
            // While either on colour is still black the player colours are re-read every frame, so
            // values VariableScripts fills in later are picked up; buttons already drawn keep
            // their colour until the next repaint.
            onColor_F = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);  //色の格納
            onColor_S = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);  //色の格納
        }

    }

    //ボイスチャットのオブジェクトを探して、初期化する
    public void GetVoiceObject()
    {
        // Objects are sorted into the 1P or 2P slot by their PhotonView PlayerId. With zero or
        // more than two tagged objects nothing is assigned, and slots from an earlier call stay as
        // they were because nothing here clears them.
        voiceChatObjectList = GameObject.FindGameObjectsWithTag("VoiceObject");

        if (voiceChatObjectList.Length == 1)
        {
            int playerID = voiceChatObjectList[0].GetComponent<PhotonView>().PlayerId;

            switch (playerID)
            {
                // PlayerId 0 is not put in a slot; a rescan is scheduled one second later, and
                // each further 0 schedules another, so scanning repeats until the id changes or
                // the object is gone.
                case 0:
                    StartCoroutine(Retry_GetVoiceObject());
                    break;
                case (int)GameScene.ScratchManager.PlayerKind.Player1P:
                    voiceChatObject_1P = voiceChatObjectList[0];
                    VCInfo_1P = voiceChatObject_1P.GetComponent<VoiceChatInfomation>();
                    break;
                // In the one-object branch the 2P slot is matched by the literal 2, while the
                // two-object branch below uses Player2P.
                case 2:
                    voiceChatObject_2P = voiceChatObjectList[0];
                    VCInfo_2P = voiceChatObject_2P.GetComponent<VoiceChatInfomation>();
                    break;
            }
        }
        else if (voiceChatObjectList.Length == 2)
        {
            //それぞれの初期化
            foreach (var voiceChatObject in voiceChatObjectList)
            {
                // If both objects report the same PlayerId, the one later in the search result
                // takes the slot.
                switch (voiceChatObject.GetComponent<PhotonView>().PlayerId)
                {
                    case 0:
                        StartCoroutine(Retry_GetVoiceObject());
                        break;
                    case (int)GameScene.ScratchManager.PlayerKind.Player1P:
                        voiceChatObject_1P = voiceChatObject;
                        VCInfo_1P = voiceChatObject_1P.GetComponent<VoiceChatInfomation>();
                        break;
                    case (int)GameScene.ScratchManager.PlayerKind.Player2P:
                        voiceChatObject_2P = voiceChatObject;
                        VCInfo_2P = voiceChatObject_2P.GetComponent<VoiceChatInfomation>();
                        break;
                }
            }

        }

    }

    //ボイスチャットボタン用の関数
    public void ClickedVoiceChatBtn()
    {
        //マイクがあれば、自分のボイスチャットの有効/無効を切り替える
        if (Microphone.devices.Length >= 1)
        {
            // Without a microphone device the method does nothing, not even a repaint. Scanning
            // first lets a voice object that appeared since the last scan be toggled.
            GetVoiceObject();

            // Only the local player's flag is inverted: as 1P with voice on,
            // SendVoiceEnabled_First returns true and false is written to the 1P object, from
            // where VoiceChatInfomation.OnPhotonSerializeView carries it to the other client. With
            // PlayerID 0 or no object found nothing is toggled, yet the repaint below still runs
            // with the cached flags.
            switch (PlayerID)
            {
                case (int)GameScene.ScratchManager.PlayerKind.Player1P:
                    if (voiceChatObject_1P == null) break;  //ボイスチャットオブジェクトがまだ見つかっていない
                    VoiceChatInfomation VCInfo_F = voiceChatObject_1P.
                        GetComponent<VoiceChatInfomation>();
                     voiceChat1P_bool = !VCInfo_F.SendVoiceEnabled_First();
                    voiceChatObject_1P.GetComponent<VoiceChatInfomation>()
                        .ChangeEnabled_First(voiceChat1P_bool);
                    if (voiceChatObject_2P != null)
                    {                   //ゲストとマスターのボタンを同時に押したらボイスチャットが壊れるから,差を埋める
                        VoiceChatInfomation VCInfo_S = voiceChatObject_2P.
                            GetComponent<VoiceChatInfomation>();
                        voiceChat2P_bool = VCInfo_S.SendVoiceEnabled_Second();
                    }
                    break;
                case (int)GameScene.ScratchManager.PlayerKind.Player2P:
                    if (voiceChatObject_2P == null) break;  //ボイスチャットオブジェクトがまだ見つかっていない
                    VoiceChatInfomation VCInfo_S2 = voiceChatObject_2P.
                        GetComponent<VoiceChatInfomation>();
                    voiceChat2P_bool = !VCInfo_S2.SendVoiceEnabled_Second();
                    voiceChatObject_2P.GetComponent<VoiceChatInfomation>()
                        .ChangeEnabled_Second(voiceChat2P_bool);
                    if (voiceChatObject_1P != null)
                    {
                        //ゲストとマスターのボタンを同時に押したらボイスチャットが壊れるから,差を埋める
                        VoiceChatInfomation VCInfo_F2 = voiceChatObject_1P.
                            GetComponent<VoiceChatInfomation>();
                        voiceChat1P_bool = VCInfo_F2.SendVoiceEnabled_First();
                    }
                    break;
            }
            BtnImageChange(voiceChat1P_bool,voiceChat2P_bool);
            Debug.Log("ボタンの色変更送信");
        }
    }

    //ボタンの色を変える関数
    public void BtnImageChange(bool voice_1P, bool voice_2P)
    {
        // Each flag sets both buttons and the icon of its side: true gives the player's colour and
        // the speaker sprite, false gives offColor and the silencer sprite. Start must have filled
        // btnImageList first.
        if(voice_1P)
        {
            btnImageList[0].color = onColor_F;
            btnImageList[1].color = onColor_F;
            voicechatYourImage_1P.sprite = speaker;
        }
        else
        {
            btnImageList[0].color = offColor;
            btnImageList[1].color = offColor;
            voicechatYourImage_1P.sprite = silencer;
        }
        if(voice_2P)
        {
            btnImageList[2].color = onColor_S;
            btnImageList[3].color = onColor_S;
            voicechatYourImage_2P.sprite = speaker;
        }
        else
        {
            btnImageList[2].color = offColor;
            btnImageList[3].color = offColor;
            voicechatYourImage_2P.sprite = silencer;
        }

    }


    /// <summary>
    /// Both flags are written and read in the same order; a new field must take the same position
    /// on both sides.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // ボイスの状態変更の判定を送受信する

        if (stream.isWriting)   // 送信
        {
            stream.SendNext(voiceStatusChange_1P_bool);
            stream.SendNext(voiceStatusChange_2P_bool);
        }
        else                    // 受信
        {
            voiceStatusChange_1P_bool = (bool)stream.ReceiveNext();
            voiceStatusChange_2P_bool = (bool)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Most of the handling applies only when the leaver's nickname is PLAYER_ATTRIBUTE_PLAYER; the
    /// rescan at the end runs for any departure.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            //プレイヤー2のIDをプレイヤー1に切り替える
            if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
            {
                PlayerID = (int)GameScene.ScratchManager.PlayerKind.Player1P;
            }

            // A remaining guest moves its "You" label to the 1P side and records itself as master;
            // a client that was already master greys out the 2P side instead.
            if (isMaster == false)
            {
                mineText_1P.text = "You";
                mineText_2P.text = "";
                isMaster = true;
            }
            else
            {
                btnImageList[2].color = offColor;
                btnImageList[3].color = offColor;
                voicechatYourImage_2P.sprite = silencer;
            }

            // If the leaver was master, the 2P info and flag move into the 1P slot, so 2P voice on
            // becomes voiceChat1P_bool true and voiceChat2P_bool false; otherwise the 2P slot is
            // only cleared. Both branches need VCInfo_2P set, else nothing moves.
            if (player.IsMasterClient && VCInfo_2P != null)
            {
                VCInfo_1P = VCInfo_2P;
                VCInfo_2P = null;
                voiceChat1P_bool = voiceChat2P_bool;
                voiceChat2P_bool = false;
                BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
            }
            else if (!player.IsMasterClient && VCInfo_2P != null)
            {
                VCInfo_2P = null;
                voiceChat2P_bool = false;
                BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
                Debug.Log("目的地");
            }
        }
        // The rescan can put a voice object into the 1P slot once its own handler has renumbered
        // it to Player1P.
        GetVoiceObject();
    }

    // ボイスチャットオブジェクトを探す
    IEnumerator Retry_GetVoiceObject()
    {
        // WaitForSeconds counts scaled time, so the delay stretches with Time.timeScale and does
        // not elapse while it is 0.
        yield return new WaitForSeconds(1f);

        GetVoiceObject();
    }

    /// <summary>
    /// 色変更したときに呼ばれる
    /// </summary>
    public void ScratchColorChange()
    {
        // The colours are reloaded first so that any repaint below uses the new values.
        onColor_F = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
        onColor_S = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);

        switch (PlayerID)
        {
            case 0:
                if (VCInfo_1P != null)
                {
                    voiceChat1P_bool = VCInfo_1P.SendVoiceEnabled_First();
                }
                if (VCInfo_2P != null)
                {
                    voiceChat2P_bool = VCInfo_2P.SendVoiceEnabled_Second();
                }

                if (reverseChecker_1P_bool != voiceChat1P_bool || reverseChecker_2P_bool != voiceChat2P_bool)
                {
                    BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
                    reverseChecker_1P_bool = voiceChat1P_bool;
                    reverseChecker_2P_bool = voiceChat2P_bool;
                }
                break;
            case 1:
                if (VCInfo_2P != null)
                {
                    voiceChat2P_bool = VCInfo_2P.SendVoiceEnabled_Second();
                }
                if (reverseChecker_2P_bool != voiceChat2P_bool)
                {
                    BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
                    reverseChecker_2P_bool = voiceChat2P_bool;
                }
                break;
            case 2:
                if (VCInfo_1P != null)
                {
                    voiceChat1P_bool = VCInfo_1P.SendVoiceEnabled_First();
                }
                if (reverseChecker_1P_bool != voiceChat1P_bool)
                {
                    BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
                    reverseChecker_1P_bool = voiceChat1P_bool;
                }
                break;
        }
        if (onColor_F == Color.black || onColor_S == Color.black)
        {
            onColor_F = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);  //色の格納
            onColor_S = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);  //色の格納
        }
        // This final repaint runs even when no flag changed, because sides that are on must take
        // the new colour.
        BtnImageChange(voiceChat1P_bool, voiceChat2P_bool);
    }


}

/*
 * Runs the in-match screen of a two-player painting game for both players and gallery spectators,
 * keeping UI, BGM and resets in step with static flags on VariableScripts that other scripts and
 * Photon RPCs change. Update polls those flags every frame: once both players stand by it switches
 * to the playing BGM and, on player clients, collects the player cubes through GetPlayerCube.
 * During play it compares hit counters to flash a damage overlay, and at game end it recolours the
 * retry markers. Button handlers send 2P changes to the master client by RPC and also set the
 * matching flag locally. A gallery reset is requested by the master through galleryResetFlag_bool,
 * streamed in OnPhotonSerializeView, carried out in ResetGalleryStates and acknowledged through
 * the FinishGalleryReset RPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class PaintShapeManager : MonoBehaviour
{
    //表示名の最大文字数
    private const int MAXDISPLAYNAME = 10;
    [SerializeField] TMP_Text waitingText;           //テキスト管理
    [SerializeField] TMP_Text mineText_1P;           //自分かどうかをテキストで判断(1P用)
    [SerializeField] TMP_Text mineText_2P;           //自分かどうかをテキストで判断(2P用)
    [SerializeField] TMP_Text colorName_1P;          //1P色の名前表示
    [SerializeField] TMP_Text colorName_2P;          //2P色の名前表示
    [SerializeField] GameObject titleBtn;            //タイトルに戻るボタン
    [SerializeField] GameObject exitBtn;             //会場から退出するボタン
    [SerializeField] GameObject retryBtn;            //もう一戦するボタン
    [SerializeField] AudioClip waitingBGM;           //待機中のBGM
    [SerializeField] AudioClip playingBGM;           //プレイ時のBGM 
    [SerializeField] Image RetryImage_F;             //リトライ確認の際の変化
    [SerializeField] Image RetryImage_S;             //リトライ確認の際の変化
    [SerializeField] Image damageImage;              //ダメージを受けた際の演出
    [SerializeField] PhotonView variableScript_photonView; //共通フラグが入っているオブジェクトのフォトンビュー

    [SerializeField] GameObject optionsObject;       //オプションパネル
    [SerializeField] GameObject settingOKText;       //設定完了のテキスト
    [SerializeField] GameObject settingOKBackground; //設定完了表示の背景

    [SerializeField] PhotonView m_photonView;
    [SerializeField] TMP_Text BrushSize_1P_txt; //ブラシのサイズ(1P)
    [SerializeField] TMP_Text BrushSize_2P_txt; //ブラシのサイズ(2P)

    /// <summary>
    /// Any difference between this value and VariableScripts.OtherCounter_1P or OtherCounter_2P
    /// counts as a new hit.
    /// </summary>
    private int otherCount; //最後にダメージを受けた時間の比較に使用する一時変数
    /// <summary>
    /// Latch that makes the both-players-ready branch of Update run only once; a retry and a player
    /// leaving clear it so the branch can fire again.
    /// </summary>
    private bool waitingTextUpdate;
    private bool damageEffectPlaying; //ダメージ演出が再生中かどうかを判定
    /// <summary>
    /// Cached at Start and set to true when this 2P client takes over as master; the disconnect
    /// handler reads it to know this client's role before the leave.
    /// </summary>
    private bool isMaster; //マスタークライアントかどうかの判定を変数に限ってチェック 

    private Color offColor; //ロード系の透明化カラー
    private Color onColor;  //ロード系の不透明化カラー
    private TimeManager_NotPaintTheAreaMode timeManager_TraceLine; //タイマー
    private VariableScripts variableScripts; //フラグ管理のスクリプト
    private SliderManager sliderManager;
    private AudioSource selectSE; //設定OKクリック時の音
    private AudioSource damageSE; //ダメージを受けた際の音
    private AudioSource BGM; //BGMを再生するゲームオブジェクトのオーディオソース

    /// <summary>
    /// Stays 0 on gallery clients, and on players until GetPlayerCube finds an owned cube with
    /// PlayerId 1 or 2; while it is 0, Update plays no damage effect.
    /// </summary>
    private int myPlayerNum; //プレイヤーキューブの番号
    /// <summary>
    /// Set on the master by a retry and streamed to other clients; a gallery client that holds it
    /// true runs ResetGalleryStates from Update.
    /// </summary>
    private bool galleryResetFlag_bool;
    private bool galleryResetReceived_bool; //マスターから最後に受け取ったリセットのフラグ
    private List<PlayerStatus> PlayerStatus; //すべてのプレイヤーのステータスを取得

    private EventSystem eventSystem;
    /// <summary>
    /// Marks a disconnect started by the exit button, so OnDisconnectedFromPhoton quits the
    /// application only in that case.
    /// </summary>
    private bool yourselfDisconnected_bool;
    void Start()
    {
        waitingTextUpdate = false;
        damageEffectPlaying = false;
        yourselfDisconnected_bool = false;
        isMaster = PhotonNetwork.isMasterClient;

        //オブジェクト取得
        offColor = new Color(0.3f, 0.3f, 0.3f);
        onColor = new Color(1f, 1f, 1f);
        timeManager_TraceLine = GetComponent<TimeManager_NotPaintTheAreaMode>();
        variableScripts = GetComponent<VariableScripts>();
        sliderManager = GetComponent<SliderManager>();
        selectSE = GameObject.Find("SoundObjects/SEObject").GetComponent<AudioSource>();
        damageSE = GameObject.Find("SoundObjects/DamageSEObject").GetComponent<AudioSource>();
        BGM = GameObject.Find("SoundObjects/BGMObject").GetComponent<AudioSource>();

        eventSystem = FindObjectOfType<EventSystem>();
        otherCount = 0; //回数を初期化

        //オブジェクト初期化
        int playerCount = 0; //プレイヤーの人数
        // Counts connected clients whose NickName is the player attribute, so spectators are left
        // out; the waiting text is cleared only when both player slots are filled.
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            if (p.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER) 
            {
                playerCount += 1; //プレイヤー属性の人数分forの処理を回すとよい
            }
        }
        if (playerCount == 2) //2人揃っていたら、
        {
            waitingText.text = "";
        }
        colorName_1P.text = "";
        colorName_2P.text = "";

        myPlayerNum = 0; //自分のプレイヤー番号を格納する変数

        //ゲームプレイ1回目においてギャラリー側でBGMが流れないバグが発生していたことを防ぐために実装
        if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY 
            && VariableScripts.StandByOK_bool_1P && VariableScripts.StandByOK_bool_2P)
        {
            BGM.clip = playingBGM; //ゲーム中のBGMをAudioSourceに格納
            BGM.Play(); //BGMを再生
        }
    }
    /// <summary>
    /// すべてのプレイヤーのステータスを取得
    /// </summary>
    public void GetPlayerCube()
    {
        // The list is rebuilt on every call, so repeated calls do not duplicate entries.
        PlayerStatus = new List<PlayerStatus>(); 
        //現在ロードされているシーンオブジェクトを取得し、DontDestroyOnLoadから生成されたオブジェクトを取得する
        //生成したオブジェクトにアタッチされているスクリプトを取得し、リストに格納する
        Scene loadedScene = SceneManager.GetSceneByBuildIndex(SceneManager.GetActiveScene().buildIndex);
        // Only root objects of the active scene are scanned, and a cube is recognised by the exact
        // instance name PlayerCube(Clone).
        foreach (GameObject obj in loadedScene.GetRootGameObjects()) //ロードされたシーンにあるルートオブジェクト
        {
            //プレイヤーに関わるスクリプトを取得
            if (obj.name == "PlayerCube(Clone)")
            {
                PlayerStatus.Add(obj.GetComponent<PlayerStatus>());
                //自分がプレイヤーかどうかを判断
                if (obj.GetComponent<PhotonView>().isMine && PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
                {
                    // myPlayerNum is set only for an owned cube whose PlayerId is 1 or 2; any
                    // other id leaves its previous value.
                    switch (obj.GetComponent<PhotonView>().PlayerId)
                    {
                        case 1:
                            myPlayerNum = obj.GetComponent<PhotonView>().PlayerId; //PlayerIdは1?
                            break;

                        case 2:
                            myPlayerNum = obj.GetComponent<PhotonView>().PlayerId; //PlayerIdは2?
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }
    void Update()
    {
        //TキーまたはEscキーでタイトルに戻る
        if (Input.GetKeyDown(KeyCode.T) || Input.GetKeyDown(KeyCode.Escape))
        {
            selectSE.Play(); //SE再生(TitleBtnのSE)
            ClickedTitleBtn();
        }

        // MaxPlayerCompleted is set to true here and waitingTextUpdate keeps this branch from
        // repeating every frame while both stand-by flags stay true.
        if (VariableScripts.StandByOK_bool_1P && VariableScripts.StandByOK_bool_2P && waitingTextUpdate == false)
        { //2人が設定完了したら
            VariableScripts.MaxPlayerCompleted = true;
            waitingText.text = "";
            waitingTextUpdate = true;

            BGM.clip = playingBGM; //ゲーム中のBGMをAudioSourceに格納
            BGM.Play(); //BGMを再生

            if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER) //テキストでプレイヤーかどうかを判別
            {
                //ダメージの判定(プレイヤーキューブにクラスの設置を試すので、ギャラリーと2Pではこれを通らないようにします)
                GetPlayerCube();
            }

        }
        //ゲーム終了時に
        if (VariableScripts.GameFinish)
        {
            // This runs every frame while GameFinish is set, so the retry markers follow changes
            // to Retry_1P and Retry_2P and otherCount is held at 0.
            RetryImageUpdate(); //リトライの可否を評価
            otherCount = 0; //ランダムに表演出を起こさせないように回数を初期化
        }
        if (VariableScripts.GameStart == true)
        {
            // The counter is compared, not read as a flag. A change updates otherCount even while
            // the effect is playing, so a hit during a flash is absorbed with no second flash or
            // sound. For example, if the counter goes from 3 to 4 mid-flash, otherCount becomes 4,
            // nothing plays, and only a later 5 triggers the effect.
            switch (myPlayerNum)
            {
                //1Pの場合
                case 1:
                    if (otherCount != VariableScripts.OtherCounter_1P)
                    {
                        otherCount = VariableScripts.OtherCounter_1P;
                        if (damageEffectPlaying == false)
                        {
                            damageImage.color = new Color(1f, 1f, 1f, 1f); //ダメージ演出
                            damageSE.Play(); //ダメージSEを再生
                            damageEffectPlaying = true;
                            StartCoroutine("Delay"); //ダメージ演出を徐々にオフに
                        }
                    }
                    break;
                //2Pの場合
                case 2:
                    if (otherCount != VariableScripts.OtherCounter_2P)
                    {
                        otherCount = VariableScripts.OtherCounter_2P;
                        if (damageEffectPlaying == false)
                        {
                            damageImage.color = new Color(1f, 1f, 1f, 1f); //ダメージ演出
                            damageSE.Play(); //ダメージSEを再生
                            damageEffectPlaying = true;
                            StartCoroutine("Delay"); //ダメージ演出を徐々にオフに
                        }
                    }
                    break;

                default:
                    break;
            }     
        }


        //色の名前表示の更新
        if (colorName_1P.text == "")
        {
            // While the 1P label is empty, both colour names are copied again every frame, until
            // the 1P name is no longer empty.
            colorName_1P.text = VariableScripts.PlayerColorName_1P;
            colorName_2P.text = VariableScripts.PlayerColorName_2P;
        }

        //ギャラリー側でリセットのフラグが立っている場合の初期化処理
        if (galleryResetFlag_bool == true && PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY)
        {
            // ResetGalleryStates clears galleryResetFlag_bool itself, so this runs once per reset
            // request.
            ResetGalleryStates();
        }

        //ブラシのサイズ表示の更新
        BrushSize_1P_txt.text = "x " + VariableScripts.BrushSize_1P.ToString("N1");
        // Both labels use the N1 format, which gives one decimal place with the culture's
        // separators; a size of 1.5 shows as x 1.5.
        BrushSize_2P_txt.text = "x " + VariableScripts.BrushSize_2P.ToString("N1");
    }
    //0.5秒待機後、ダメージ演出をフェードアウトしてオフ
    IEnumerator Delay()
    {
        // Alpha starts full and holds for 0.5 s, then drops by each frame's deltaTime, so the fade
        // lasts about one second. damageEffectPlaying is cleared only at the end, which blocks new
        // flashes until then.
        float i = 1;
        yield return new WaitForSeconds(0.5f); //0.5秒待機
        do
        {
            i -= Time.deltaTime;
            damageImage.color = new Color(1f, 1f, 1f, i);
            yield return null;
        } while (i > 0);
        damageEffectPlaying = false; //演出を終了した場合、false
    }
    //タイトルに戻るボタンクリック時のクリック処理
    public void ClickedTitleBtn()
    {
        selectSE.Play(); //SE再生
        // The room is left in the same call that requests the title scene, for whichever role this
        // client has.
        SceneManager.LoadScene(0); //遷移先にビルド番号0のシーンを指定
        PhotonNetwork.LeaveRoom(true); //ルームから退室(1P 2P ギャラリー全員)
    }
    //現会場から退出するボタンのクリック時の処理
    public void ClickedExitBtn()
    {
        selectSE.Play(); //SE再生
        yourselfDisconnected_bool = true;
        // Disabling the EventSystem stops further UI clicks while the disconnect completes; the
        // quit itself happens in OnDisconnectedFromPhoton.
        eventSystem.enabled = false;
        //部屋を離れてから再接続しようとするとエラーが発生する
        PhotonNetwork.Disconnect(); //ロビーを挟んで再度部屋に入る際に不都合が出る処理。
    }
    //もう一戦するボタンのクリック時の処理
    public void ClickedRetryBtn()
    {
        selectSE.Play(); //SE再生
        waitingTextUpdate = false;

        titleBtn.SetActive(false);
        exitBtn.SetActive(false);
        retryBtn.SetActive(false);
        settingOKText.SetActive(false);
        settingOKBackground.SetActive(false);

        otherCount = 0; //ランダムに表演出を起こさせないように回数を初期化

        // The master client acts as 1P and marks itself ready locally. 2P sets only its own status
        // and asks the master by RPC to set 2P's stand-by flag.
        if (PhotonNetwork.isMasterClient == true)
        {
            VariableScripts.PlayerStatus_1P = true;
            VariableScripts.StandByOK_bool_1P = true;
        }
        else
        {
            VariableScripts.PlayerStatus_2P = true;
            variableScript_photonView.RPC("RPC_StandByOK_S_bool", PhotonTargets.MasterClient); //2Pの設定は相手側
        }

        //初期化処理
        timeManager_TraceLine.ResetValue(); //タイマー初期化
        // Every PlayerStatus in the list last built by GetPlayerCube is reset; num only feeds the
        // debug log.
        int num = 0;
        foreach(PlayerStatus obj in PlayerStatus)
        {
            num += 1;
            Debug.Log("ステータスの数 : " + num.ToString());
            obj.ResetValue();
        }
        sliderManager.ResetSlider(); //スライダー初期化
        variableScripts.ResetFlag(); //フラグの初期化
        VariableScripts.ScratchFlag = true;

        // CommunicationFlag is set only when both statuses are still true after the resets above;
        // otherwise the waiting text and waiting BGM come back below.
        if (VariableScripts.PlayerStatus_1P == true && VariableScripts.PlayerStatus_2P == true)
        {
            VariableScripts.CommunicationFlag = true;
        }

        if (VariableScripts.PlayerStatus_1P == false || VariableScripts.PlayerStatus_2P == false)
        {
            waitingText.text = "Waiting for Player...";
            BGM.clip = waitingBGM; //待機中のBGMをAudioSourceに格納
            BGM.Play(); //BGMを再生
        }

        // On the master this starts a gallery reset. The flag is streamed to other clients and
        // cleared again when a gallery client calls FinishGalleryReset.
        if (PhotonNetwork.isMasterClient)
        {
            galleryResetFlag_bool = true; //ギャラリープレイヤー用に初期化処理を行う
        }
    }

    public void ClickedSettingOKBtn()
    {
        // 1P sets its flag directly. 2P tells the master by RPC and also sets its own copy,
        // because each client holds its own static flags.
        if (PhotonNetwork.isMasterClient) //1Pだったら
        {
            VariableScripts.PlayerSettingEnabled_1P = true;
        }
        else
        {
            variableScript_photonView.RPC("RPC_SetPlayer_StatesSecond", PhotonTargets.MasterClient, true);
            VariableScripts.PlayerSettingEnabled_2P = true; //2Pは本人のクライアントでやっているので2Pはこちらでやる
        }

        // The confirmation panel appears only while at least one side has not confirmed, as seen
        // by this client's flags.
        if (VariableScripts.PlayerSettingEnabled_1P == false || VariableScripts.PlayerSettingEnabled_2P == false)
        {
            settingOKText.SetActive(true);
            settingOKBackground.SetActive(true);
        }
        selectSE.Play(); //SE再生
    }

    //ブラシのサイズが変更になった時の処理
    public void ClickedBrushSizeBtn(float f)
    {
        // f is the size chosen on the button. As with setting OK, 2P's value goes to the master by
        // RPC and is also set locally.
        if (PhotonNetwork.isMasterClient) //ローカルの処理
        {
            VariableScripts.BrushSize_1P = f;
        }
        else
        {
            variableScript_photonView.RPC("RPC_BrushSize_2P_Change", PhotonTargets.MasterClient, f);
            VariableScripts.BrushSize_2P = f;
        }
    }
    public void PlayerName_Update()
    {
        ExitGames.Client.Photon.Hashtable playerName_Room = PhotonNetwork.room.CustomProperties;
        string pn_1P = (string)playerName_Room[VariableScripts.KEY_PLAYERNAME_1P]; //Roomの情報から取得
        string pn_2P = (string)playerName_Room[VariableScripts.KEY_PLAYERNAME_2P];

        // Names are cut to MAXDISPLAYNAME characters for display, so a 12-character name
        // ABCDEFGHIJKL shows as - ABCDEFGHIJ -, while shorter names are shown whole.
        int cut_1P = MAXDISPLAYNAME, cut_2P = MAXDISPLAYNAME;

        if (pn_1P.Length < cut_1P)
            cut_1P = pn_1P.Length;

        if (pn_2P.Length < cut_2P)
            cut_2P = pn_2P.Length;

        mineText_1P.text = "- " + pn_1P.Substring(0, cut_1P) + " -";
        mineText_2P.text = "- " + pn_2P.Substring(0, cut_2P) + " -";
    }

    /// <summary>
    /// Each retry marker takes that player's stored RGB colour once the player has chosen retry,
    /// and the dark offColor otherwise.
    /// </summary>
    private void RetryImageUpdate()
    {
        if (VariableScripts.Retry_1P)
        {
            RetryImage_F.color = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
        }
        else
        {
            RetryImage_F.color = offColor;
        }

        if (VariableScripts.Retry_2P)
        {
            RetryImage_S.color = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
        }
        else
        {
            RetryImage_S.color = offColor;
        }
    }
    void OnPhotonPlayerConnected(PhotonPlayer player) // 他のプレイヤーが入ってきたら
    {
        // Spectators joining leave the waiting text as it is.
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER) //属性がPLAYERのみ入ってきたら
        {
            waitingText.text = "";
        }
    }
    void OnPhotonPlayerDisconnected(PhotonPlayer player) // 他のプレイヤーが出ていったら
    {
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER) //属性がPLAYERのみ出ていったら
        {
            waitingText.text = "Waiting for Player...";
            waitingTextUpdate = false;
            settingOKText.SetActive(false);
            settingOKBackground.SetActive(false);

            ExitGames.Client.Photon.Hashtable players = PhotonNetwork.room.CustomProperties; //Prefabから取得したルーム情報
            // isMaster holds this client's role from before the leave, so a non-master player is
            // 2P and the one who left was 1P. This client takes the master role, moves the 2P name
            // into the 1P key, clears 2P and writes the room properties.
            if (!isMaster && PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
            { //1Pが出ていったら、2Pがマスターを継承して誰も参加していない枠を出す。名前の表示を更新する。
                PhotonNetwork.SetMasterClient(PhotonNetwork.player);
                mineText_1P.text = "- You -";
                mineText_2P.text = "";
                players[VariableScripts.KEY_PLAYERNAME_1P] = players[VariableScripts.KEY_PLAYERNAME_2P];
                players[VariableScripts.KEY_PLAYERNAME_2P] = "";
                PhotonNetwork.room.SetCustomProperties(players); //ルーム情報を更新

                Debug.Log("2Pから1Pへ");
                isMaster = true;
            }
            else
            {//2Pが出ていった場合は、誰も参加していない枠を表示する
                Debug.Log("1P継続");
                players[VariableScripts.KEY_PLAYERNAME_2P] = "";
                // Only the master writes the cleared 2P name to the room.
                if (isMaster) PhotonNetwork.room.SetCustomProperties(players); //ルーム情報を更新(残った1Pのみ)
            }

            BGM.clip = waitingBGM; //待機中のBGMをAudioSourceに格納
            BGM.Play(); //BGMを再生

            // A spectator left alone in the room sets the force-exit flag read by the title screen
            // and leaves through ClickedTitleBtn.
            if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY && PhotonNetwork.playerList.Length == 1)
            {//ギャラリープレイヤーが残りの1人になったら退出して強制退出時のポップアップを表示させる。
                TitleManager.ForceExitFlag_bool = true;
                ClickedTitleBtn();
            }

            // Names are redrawn from the room properties after the slot changes above.
            PlayerName_Update();
        }
    }


    //PunRPCを使用しると正常な値が入ってこなくなることから苦肉の策として実装した処理
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The writing side sends its galleryResetFlag_bool on every serialization, and the reading
        // side handles it in the else branch.
        if (stream.isWriting)
        {
            //データを送る
            stream.SendNext(galleryResetFlag_bool);
        }
        else
        {
            //データを受け取る(マスターの値が変わったときだけ反映し、リセット後に届いた同じtrueで再びリセットしない)
            bool received = (bool)stream.ReceiveNext();
            // For example, the master keeps sending true. The first true differs from the stored
            // false and starts a reset, which clears the flag. Later trues equal the stored value
            // and are ignored until a false arrives, and the next true after that starts a new
            // reset.
            if (received != galleryResetReceived_bool) galleryResetFlag_bool = received;
            galleryResetReceived_bool = received;
        }
    }

    void ResetGalleryStates()
    {
        //プレイヤー取得、リセットを行う
        GetPlayerCube();

        // The cubes are gathered here because gallery clients never call GetPlayerCube from the
        // ready branch of Update.
        foreach (PlayerStatus obj in PlayerStatus)
        {
            obj.ResetValue();
        }
        variableScripts.ResetFlag(); //フラグの初期化
        timeManager_TraceLine.ResetValue(); //タイマー初期化
        variableScripts.ResetFlag(); //フラグの初期化
        sliderManager.ResetSlider(); //スライダー初期化
        VariableScripts.ScratchFlag = true; //ペイントされていない領域を再取得する

        settingOKText.SetActive(false);
        settingOKBackground.SetActive(false);

        // The master is told the reset is done, and clearing the local flag stops Update from
        // running this again on the next frame.
        m_photonView.RPC("FinishGalleryReset", PhotonTargets.MasterClient);
        galleryResetFlag_bool = false;
    }

    [PunRPC]
    void FinishGalleryReset() //2人目以降の新規ギャラリー用の初期化処理が完了しているかを1人目のギャラリーが判定
    {
        // This runs on the master and clears its flag, so false is streamed again. That lets the
        // next retry's true be seen as a change by the receivers.
        galleryResetFlag_bool = false;
    }

    void OnDisconnectedFromPhoton()
    {
        // A disconnect not started by the exit button leaves the application running.
        if (yourselfDisconnected_bool)
        {
            Application.Quit();
        }
    }
}

/*
 * Runs the UI and flow of the solo paint scene, where the second side is labelled "CPU". Start
 * caches the Solo_TimeManager, VariableScripts and SliderManager components on the same
 * GameObject, plus the sound sources. Update then polls static flags in VariableScripts each frame
 * to start play, update the retry lamps and fill in the color names. The retry and gallery-reset
 * paths first rebuild the player-status list with GetPlayerCube, then reset every status, flag,
 * timer and slider, and set ScratchFlag. Photon callbacks handle quitting on a self-initiated
 * disconnect, returning to the title scene on leaving the room, and refreshing name labels when
 * room properties change.
 */
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Animations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;



public class Solo_PaintTheAreaManager : MonoBehaviour {

    /// <summary>
    /// Cap on the characters shown per name in PlayerName_Update; shorter names are shown whole.
    /// </summary>
    private const int MAXDISPLAYNAME = 10;              //プレイヤーネームのサイズ
    
    /*-----SerializeField-----*/

    //待機テキスト。待機人数を表示する
    [SerializeField] private TMP_Text waitingText;

    //MineText_X。入室しているクライアントで、プレイヤーのインクの色で表示される「Mine」テキスト
    [SerializeField] private TMP_Text mineText_1P;
    [SerializeField] private TMP_Text mineText_2P;

    //ColorName_X。入室しているクライアントで、ゲーム開始時にランダムに生成されプレイヤーに割り振られるインクの色の名前テキスト
    [SerializeField] private TMP_Text colorName_1P;
    [SerializeField] private TMP_Text colorName_2P;

    //リザルト用のボタン
    [SerializeField] private GameObject titleBtn;
    [SerializeField] private GameObject exitBtn;
    [SerializeField] private GameObject retryBtn;

    //通常時のBGM
    [SerializeField] private AudioClip waitingBGM;

    //プレイ中のBGM
    [SerializeField] private AudioClip playingBGM;

    //Retryを使用した時のランプ
    [SerializeField] private Image RetryImage_F;
    [SerializeField] private Image RetryImage_S;

    //設定者が使用する序盤の設定Object
    [SerializeField] private GameObject optionsObject;

    //設定者が使用する、序盤の設定完了後のObject
    [SerializeField] private GameObject settingOKBackground;
    [SerializeField] private GameObject settingOKText;

    /*参照*/
    [SerializeField] private OptionSettingTime optionSettingTime;

    //Waitっていうテキストのクラス
    [SerializeField] private GameObject watchingText_obj;

    //インクを回復させ続けるエフェクトのObject
    [SerializeField] private GameObject[] healEffectObj_arr;

    //CPUで戦うときに色を収縮させ続けるエフェクトがかかったテキスト
    [SerializeField] private GameObject[] selectedText_obj_arr;

    /*-----privateフィールド-----*/

    //プレイヤーが入ってきたときにTextを書き換えて処理を一回切りにするためのbool型
    private bool waitingTextUpdate;

    //ColorName_1P,2Pがエディタ上で止まらないようにするためのフラグ
    private Color offColor;
    private Color onColor;

    private Solo_TimeManager solo_TimeManager;
    private VariableScripts variableScripts;
    private SliderManager sliderManager;

    private AudioSource selectSE;  //効果音

    private AudioSource BGM;  //BGM

    //ゲーラリーモードの　リセットフラグ
    private bool galleryResetFlag_bool;

    //プレイヤー（描く人）のキャラのステータスを格納するリスト
    private List<Solo_PlayerStatus> solo_PlayerStatus_list;

    //エディター上で待機中にボタン押されると怒られるので、自分自信のEvent　把握
    private EventSystem eventSystem;

    /// <summary>
    /// Set only by ClickedExitBtn, so OnDisconnectedFromPhoton quits the application only when this
    /// client chose to exit.
    /// </summary>
    private bool yourselfDisconnected_bool;


    //この変数は逐次書き込んでいく
    void Start() {

        // Cleared so the first frame with both standby flags set runs Update's start-of-play
        // branch.
        waitingTextUpdate = false;

        galleryResetFlag_bool = false;

        yourselfDisconnected_bool = false;

        // Dark grey used by RetryImageUpdate for the lamp of a player who has not pressed Retry.
        offColor = new Color(0.3f, 0.3f, 0.3f);
        onColor = new Color(1, 1, 1);

        
        solo_TimeManager = GetComponent<Solo_TimeManager>();
        variableScripts = GetComponent<VariableScripts>();
        sliderManager = GetComponent<SliderManager>();

        // Both objects must exist at these hierarchy paths when Start runs, since Update and the
        // button handlers play through them without null checks.
        selectSE = GameObject.Find("SoundObjects/SEObject").GetComponent<AudioSource>();
        BGM = GameObject.Find("SoundObjects/BGMObject").GetComponent<AudioSource>();

        eventSystem = GameObject.FindObjectOfType<EventSystem>();

        //in game話Textの初期化
        colorName_1P.text = "";
        // Emptied so Update's empty-text check copies the color names from VariableScripts on the
        // next frame.
        colorName_2P.text = "";

        //インク無制限時には回復エフェクトを無効化する
        if (!VariableScripts.InkLimited_bool){
            // With unlimited ink the heal effects start hidden; InkLimited_Update can switch them
            // later.
            foreach (GameObject I in healEffectObj_arr){
                I.SetActive(false);
            }
        }
    }

    //プレイヤーのオブジェクトを取得する
    public void GetPlayerCube(){
        
        // A fresh list on each call keeps repeated calls from retry or gallery reset from adding
        // the same statuses twice.
        solo_PlayerStatus_list = new List<Solo_PlayerStatus>();
        
        var scene = new UnityEngine.SceneManagement.Scene();
        

        //引数：　ビルド設定でのシーンの読み込まれている順番（Index）
        scene = SceneManager.GetSceneByBuildIndex(SceneManager.GetActiveScene().buildIndex);
        //その順番のシーン
        scene.GetRootGameObjects();


        //Solo_PlayerStatus_listの作成
        foreach (var i in Object.FindObjectsOfType(typeof(Solo_PlayerStatus))){
            solo_PlayerStatus_list.Add((Solo_PlayerStatus)i);
            
        }
    }

    private void Update() {

        if (Input.GetKeyDown(KeyCode.T) || Input.GetKeyDown(KeyCode.Escape)){
            selectSE.Play();
            ClickedTitleBtn();
        }

        //NAUdioのソースコード参照
        //BGMのミュート切り替え
        if (Input.GetKeyDown(KeyCode.B)){
            StartCoroutine(BGM_SE_MuteManagement.MuteStateChange());
            Debug.Log("AudioSetting_Canvas.MixerChange()");
        }

        //2人揃ってたら、プレイ開始
        if ((VariableScripts.StandByOK_bool_1P == true) && (VariableScripts.StandByOK_bool_2P == true) 
            && waitingTextUpdate == false) {
            
            
            //マスターがRetry押しても切り替わるように最終プレイヤーフラグ　オンにする
            VariableScripts.MaxPlayerCompleted = true;

            waitingText.text = "";
            waitingTextUpdate = true;

            BGM.clip = playingBGM;
            BGM.Play();

            //ゲーラリーモードのマスターに限り、描かれるプレーヤーのステータスを読み込む
            if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER){
                GetPlayerCube();
            }
        }

        //一回切りでええと思う
        if (VariableScripts.GameFinish == true){
            // Runs on every frame while GameFinish stays true, so the lamps follow Retry_1P and
            // Retry_2P live.
            RetryImageUpdate();
        }

        //ネームの名前決める
        if (colorName_1P.text == ""){
            colorName_1P.text = VariableScripts.PlayerColorName_1P;
            colorName_2P.text = VariableScripts.PlayerColorName_2P;
            Debug.Log("入ってないことを検知");
        }

        //フラグトッグル
        if (galleryResetFlag_bool == true)
        {
            //描く側はリセットボタン押しても更新を走らせる
            if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY){
                ResetGalleryStates();
            }
        }

        //1P、2P、すべての色を表示する
        if(Input.GetKey(KeyCode.RightControl) && Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.F))
        {
            Debug.Log("1P Color : " + VariableScripts.PlayerColorName_1P);
            Debug.Log("2P Color : " + VariableScripts.PlayerColorName_2P);
        }

        if (Input.GetKeyDown(KeyCode.R))
        {     
          // Loads the scene at build index 4.
          SceneManager.LoadScene(4);      
        }
    }

    //Title戻る
    public void ClickedTitleBtn(){
        selectSE.Play();
        SceneManager.LoadScene(0);
    }

    //終了してアプリを終了する＼(^o^)／
    public void ClickedExitBtn(){
        selectSE.Play();
        yourselfDisconnected_bool = true;
        // Turning off the EventSystem stops further UI clicks before the application quits.
        eventSystem.enabled = false;
        Application.Quit();
    }

    //プレイヤー色ボタンのクリック処理
    public void ClickedPlayerColorBtn(bool f) {
        // True selects the CPU side. This also makes ClickedBrushSizeBtn write the 2P brush size
        // and swaps which highlighted text is shown.
        VariableScripts.ImCPU = f;
        selectSE.Play();
        
        //現われるはずの文字列の色を変える
        if (f == true) {
            selectedText_obj_arr[0].SetActive(false);
            selectedText_obj_arr[1].SetActive(true);
        }else {
            selectedText_obj_arr[0].SetActive(true);
            selectedText_obj_arr[1].SetActive(false);
        }

    }

    //Retryボタンのクリック処理
    public void ClickedRetryBtn()
    { 
        //リトライボタン押したらプレイヤーオブジェクトを再度取得する
        GetPlayerCube();

        selectSE.Play();
        // Switches back to the player side, so brush changes made after a retry go to 1P.
        ClickedPlayerColorBtn(false);
        waitingTextUpdate = false;
        
        titleBtn.SetActive(false);
        exitBtn.SetActive(false);
        retryBtn.SetActive(false);
        settingOKText.SetActive(false);
        settingOKBackground.SetActive(false);

        //プレイヤーステータスと、settingOKフラグをオン
        VariableScripts.PlayerStatus_1P    = true;  VariableScripts.StandByOK_bool_1P = true;
        VariableScripts.PlayerStatus_2P    = true;  VariableScripts.StandByOK_bool_2P = true;

        //描く全部と時間計測全部リセット
        variableScripts.ResetFlag();solo_TimeManager.ResetValue();
        //描かれる全部リセット
        int index = 0;
        // The counter only numbers the statuses in the log while each one is reset.
        foreach(var i in solo_PlayerStatus_list){
            index++;
            Debug.Log("ステータスの数 : " + index);
            i.ResetValue();
        }
        sliderManager.ResetSlider();optionSettingTime.ResetTime();
        VariableScripts.ScratchFlag = true;

        VariableScripts.CommunicationFlag = true;
    }


    //設定OKボタンが押されたときの処理
    public void ClickedSettingOKBtn(){

        VariableScripts.PlayerSettingEnabled_1P = true; 
        VariableScripts.PlayerSettingEnabled_2P = true;
        VariableScripts.ImCPU = false;

        selectSE.Play();
    }

    //ブラシサイズ変更ボタンが押されたときの処理
    public void ClickedBrushSizeBtn(float f) {

        // ImCPU decides which side receives the size: false goes to 1P and true goes to 2P.
        if (VariableScripts.ImCPU == false){
            VariableScripts.BrushSize_1P = f;
        }else{
            VariableScripts.BrushSize_2P = f;
        }
        selectSE.Play();
    }

    //プレイヤーが対戦してる間
    //毎フレームインク回復のスイッチを監視し、変更した時点で切り替える処理
    public void InkLimited_Update(bool b){
        //オンのとき
        if(b) {

            foreach (GameObject I in healEffectObj_arr)
            {
                I.SetActive(true);
            }
        }
        //無制限
        else if(b == false){
            foreach (GameObject I in healEffectObj_arr){
                I.SetActive(false);
            }
        }
    }

    //Retryランプ表示
    private void RetryImageUpdate() {

        //片方が押したら
        if (VariableScripts.Retry_1P == true) {
            // A pressed lamp takes that player's ink color from the stored RGB parts.
            RetryImage_F.color = new Color(
                VariableScripts.PlayerColor_1P_R,
                VariableScripts.PlayerColor_1P_G,
                VariableScripts.PlayerColor_1P_B);

        } else {
            RetryImage_F.color = offColor;
        }

        //もう片方が押したら
        if (VariableScripts.Retry_2P == true) {
            RetryImage_S.color = new Color(
                VariableScripts.PlayerColor_2P_R,
                VariableScripts.PlayerColor_2P_G,
                VariableScripts.PlayerColor_2P_B);
        } else {
            RetryImage_S.color = offColor;
        }
    }



    /************************************************************************************************/
    /* ゲームモード：　ゲーラリー                                                                  */
    /************************************************************************************************/


    //もう一度描きたいボタンが押された時
    private void ResetGalleryStates(){

        //そして残りの物も初期化する
        GetPlayerCube();//プレイヤーオブジェクトの取得

        //player_statusリスト
        foreach (var i in solo_PlayerStatus_list){
            i.ResetValue();
        }

        variableScripts.ResetFlag(); 
        solo_TimeManager.ResetValue();
        
        variableScripts.ResetFlag();
        solo_TimeManager.ResetValue();
        sliderManager.ResetSlider();
        optionSettingTime.ResetTime();
        VariableScripts.ScratchFlag = true;

        settingOKText.SetActive(false);
        settingOKBackground.SetActive(false);

        // Cleared so Update does not run the reset again on the next frame.
        galleryResetFlag_bool = false;
    }

    /// <summary>
    /// Remote clients call this through Photon to clear the reset flag without running a reset.
    /// </summary>
    [PunRPC]
    private void FinishGalleryReset() {
        galleryResetFlag_bool = false;
    }


    /************************************************************************************************/
    /* プレイヤーの名前取得など                                                                     */
    /************************************************************************************************/
    public void PlayerName_Update() {

        // Each name is cut to at most MAXDISPLAYNAME characters; taking the smaller length keeps
        // Substring within range. For example, a 13-letter name "ABCDEFGHIJKLM" shows as "-
        // ABCDEFGHIJ -", while "CPU" (3 letters) shows as "- CPU -".
        string myName = VariableScripts.MyName;
        string Name = "CPU";

        int playerLength = MAXDISPLAYNAME;
        int otherPlayerLength = MAXDISPLAYNAME;

        if (myName.Length < playerLength) {
            playerLength = myName.Length;
        }

        if (Name.Length < otherPlayerLength) {
            otherPlayerLength = Name.Length;
        }

        mineText_1P.text = "- " + myName.Substring(0, playerLength) + " -";
        mineText_2P.text = "- " + Name.Substring(0, otherPlayerLength) + " -";
    }


    //自分が回線切るときに、アプリケーションごと強制終了させる処理
    private void OnDisconnectedFromPhoton(){
        //断線したクライアント判定が正解な時点で終了処理
        if(yourselfDisconnected_bool == true){
            // Quits only when ClickedExitBtn started the disconnect; other disconnects leave the
            // application running.
            Application.Quit();
        }
    }


    //ルーム退出時コールバック
    private void OnLeftRoom() {

        // The voice manager object is found by its clone name and destroyed before the title scene
        // at index 0 loads.
        Destroy(GameObject.Find("PUNVoiceManagerObject(Clone)"));

        SceneManager.LoadScene(0);
    }


    //ルームのカスタムプロパティが変更されたとき呼ばれる
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable i_propertiesThatChanged) {

        Debug.Log("Master変更");

        // Any change to room properties refreshes the name labels, not only a change of master.
        PlayerName_Update();
    }

}

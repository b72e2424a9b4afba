/*
 * Runs the round flow of a two-player area-painting match over Photon: a fade and stage pick, a
 * pre-start countdown, the timed game, an animated result screen and best-of-three progression.
 * Update polls shared static flags in VariableScripts every frame and calls CountDown,
 * GameTimeCount or GameFinish according to which are set. Those flags, plus private ones such as
 * playerSetPos and finishTextUpdate, are what move play from one phase to the next. Once the
 * result bars are full, GameFinish starts RelustTextUpdate; that decides the round and starts
 * DelayNextRound, which either loops back through NextRoundSetting or shows the end-of-match
 * buttons. The master client is treated as player 1 and the other player client as player 2, while
 * gallery clients get a name-based result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ExitGames.Client.Photon;
using System.Linq;

public class TimeManager : MonoBehaviour
{
    private const string ROUND = "N1";
    private const string RESETSCORE = "0.0";
    private const string POINTEXPRESSION = "%";
    /// <summary>
    /// Player names on the result screen and in the gallery win text are cut to this many
    /// characters.
    /// </summary>
    private const int MAXDISPLAYNAME = 10;
    /// <summary>
    /// DelayNextRound starts another round only while battleOfNum is below this.
    /// </summary>
    private const int MAXBATTLE = 3;
    
    private Vector3 COUNTDOWNPOS = new Vector3(0, -30, 0);//カウントダウン用の初期座標
    private Vector3 RESULTPOS = new Vector3(0, 70f,0); //リザルト用の表示場所座標

    [SerializeField]
    private int stageNum;//現在選択しているステージ番号
    [SerializeField]
    private TMP_Text countdownText; //カウントダウンの数値を表示するテキスト(TextMeshPro)
    [SerializeField]
    private TMP_Text GameTimeText; //ゲームの残り時間を表示するテキスト(TextMeshPro)
    [SerializeField]
    private TMP_Text paintTheAreaText;//「エリアを塗ろう！」のテキスト
    [SerializeField]
    private TMP_Text colorRatioText_1P; //1プレイヤーの塗りエリアの割合を％で表記
    [SerializeField]
    private TMP_Text colorRatioText_2P; //2プレイヤーの塗りエリアの割合を％で表記
    [SerializeField]
    private TMP_Text resultcolorRatioText_1P; //1プレイヤーのリザルト塗りエリアの割合を％で表記
    [SerializeField]
    private TMP_Text resultcolorRatioText_2P; //2プレイヤーのリザルト塗りエリアの割合を％で表記
    [SerializeField]
    private TMP_Text resultMineText_1P;//1プレイヤー表示名
    [SerializeField]
    private TMP_Text resultMineText_2P;//2プレイヤー表示名
    [SerializeField]
    private GameObject titleBtn;
    [SerializeField]
    private GameObject exitBtn;
    [SerializeField]
    private GameObject retryBtn;
    [SerializeField]
    private GameObject resultSliderObject_1P;
    [SerializeField]
    private GameObject resultSliderObject_2P;
    [SerializeField]
    private Canvas optionCanvas;
    [SerializeField]
    private Slider SliderObject_1P;
    [SerializeField]
    private Slider SliderObject_2P;
    [SerializeField]
    private AudioSource countDownSE;//カウントダウンSE
    [SerializeField]
    private AudioSource GaugeChargeSE;//ゲージ溜まるSE
    [SerializeField]
    private AudioClip countDownSE_Count;//カウント
    [SerializeField]
    private AudioClip countDownSE_Finish;//終わり
    [SerializeField]
    private AudioClip finishCountDownSE_Count;//カウント
    [SerializeField]
    private AudioClip finishCountDownSE_Finish;//終わり
    [SerializeField]
    private AudioClip winSE;
    [SerializeField]
    private AudioClip loseSE;
    [SerializeField]
    private AudioClip drawSE;
    /// <summary>
    /// Turns a painted fraction into a percentage truncated, not rounded, to one decimal: 0.4567
    /// gives 456.7, the int cast gives 456, and dividing by 10 gives 45.6.
    /// </summary>
    float round(float f){
        return (int)(f*1000)/10f;
    }

    [SerializeField]
    private TextReflection textReflection;//OnePointLightPostProcessを反射させる

    [SerializeField]
    private TMP_Text matchingText;
    
    [SerializeField]
    private Fade fade;

    [SerializeField]
    private SliderManager sliderManager;

    [SerializeField]
    private TMP_Text roundText;//ラウンド

    [SerializeField]
    private Image[] winLump_1P_arr;//３本先取制用のランプ
    [SerializeField]
    private ParticleSystem[] winLumpParticle_1P_arr;//３本先取制用のエフェクト

    [SerializeField]
    private Image[] winLump_2P_arr;//３本先取制用のランプ
    [SerializeField]
    private ParticleSystem[] winLumpParticle_2P_arr;//３本先取制用のエフェクト

    [SerializeField]
    private TMP_Text roundAllTimeText;

    [SerializeField]
    private TMP_Text totalDistanceText;//視線移動距離
    [SerializeField]
    private ResultEffectManager resultEffectManager;

    /// <summary>
    /// Written back to GameTimeText on reset and next round; Start replaces this default with the
    /// configured game time.
    /// </summary>
    private string MAXTIME = "60.0s";
    /// <summary>
    /// Seconds that "Finish!" stays up after the timer reaches zero before GameFinish is flagged;
    /// reset to 2 for each round.
    /// </summary>
    private float delayTime;

    private float Value_1P;//1Pの塗りエリアの割合を管理
    private float Value_2P;//2Pの塗りエリアの割合を管理
    /// <summary>
    /// Also marks the first GameFinish frame: while it is still 0, the names and player cubes are
    /// fetched and the gauge sound starts.
    /// </summary>
    private float time;//リザルト時の塗りエリア更新に使う時間
    private float fadeTime;
    /// <summary>
    /// Gates CountDown in Update; set by the fade coroutine and cleared once the countdown has
    /// passed -1.
    /// </summary>
    private bool playerSetPos;//playerの位置が設定されているか
    private bool countDownFinish;//カウントダウンテキスト
    /// <summary>
    /// Once true, Update stops calling GameFinish, so the result coroutine starts only once per
    /// round.
    /// </summary>
    private bool finishTextUpdate;//試合終了後の動作
    /// <summary>
    /// Makes the master client pick the stage only once until a reset clears it.
    /// </summary>
    private bool selectStageNum;//ステージを決めるか
    private bool fadeFlag;//フェードの処理関係フラグ
    private bool matchingTextBool;
    /// <summary>
    /// Last number for which a tick sound played; it is shared by the start countdown and the last
    /// three seconds of the game.
    /// </summary>
    private string countDownTextFlag;//カウントダウンの動作用のフラグ

    private Slider resultSlider_F;
    private Slider resultSlider_S;

    private PhotonView m_photonView;
    private string playerName_1P;
    private string playerName_2P;
    private List<GameObject> playerCube;

    /// <summary>
    /// Counts rounds that had a winner; draws do not advance it. It drives both the round number
    /// and the MAXBATTLE limit.
    /// </summary>
    private int battleOfNum;//何戦目かを表す

    /// <summary>
    /// Last win counts the gallery lamps were drawn for, so Update repaints the lamps only when a
    /// count changes.
    /// </summary>
    private int win1PNumForGarrely;
    private int win2PNumForGarrely;

    /// <summary>
    /// A player who reaches this many round wins ends the match.
    /// </summary>
    private int needWinNum;//何ラウンド取れば勝利か
    private int totalDistance_int;

    void Start()
    {
        m_photonView = GetComponent<PhotonView>();
        playerCube = new List<GameObject>();

        // Shows the starting time in the same "N1" plus "s" format that GameTimeCount uses while
        // the game runs.
        GameTimeText.text = VariableScripts.GameTime.ToString("N1") + "s";

        playerSetPos = false;
        countDownFinish = false;
        finishTextUpdate = false;
        selectStageNum = false;
        fadeFlag = false;
        matchingTextBool = false;
        fadeTime = 0f;
        delayTime = 2;
        time = 0;
        battleOfNum = 0;
        win1PNumForGarrely = 0;
        win2PNumForGarrely = 0;
        totalDistance_int = 0;
        needWinNum = 2;


        playerName_1P = "";
        playerName_2P = "";

        MAXTIME = VariableScripts.GameTime.ToString("N1") + "s";
        colorRatioText_1P.text = Value_1P.ToString("N1") + "%";
        colorRatioText_2P.text = Value_2P.ToString("N1") + "%";

        countDownTextFlag = "";

        resultSlider_F = resultSliderObject_1P.GetComponent<Slider>();
        resultSlider_S = resultSliderObject_2P.GetComponent<Slider>();

        
        // A gallery client that joins after a round is already won gets its lamp drawn here; a
        // count of 1 lights the first lamp and other counts leave the lamps as they are.
        if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY)
        {
            switch(VariableScripts.WinNum_1P_int)
            {
                case 1:
                winLump_1P_arr[0].color = Color.yellow;
                break;
                default:
                break;
            }

            switch(VariableScripts.WinNum_2P_int)
            {
                case 1:
                winLump_2P_arr[0].color = Color.yellow;
                break;
                default:
                break;
            }
        }
    }

    void Update()
    {
        // Recomputed each frame so that GameTimeCount can show the live percentages.
        Value_1P = round(VariableScripts.Value_1P / VariableScripts.MaxPixel);
        Value_2P = round(VariableScripts.Value_2P / VariableScripts.MaxPixel);


        if(VariableScripts.PlayerSetPosition)//生成した自分のキューブを動かせる位置まで移動する
        {
            VariableScripts.CountDown_bool = true;
            // PlayerSetPosition stays true for several frames, so fadeFlag keeps the fade
            // coroutine to one start per round.
            if(!fadeFlag)
            {
                StartCoroutine("StartFadeOutAnimation");
                fadeFlag = true;
            }

        }
        // The countdown runs only after the fade has finished and both players have confirmed
        // their settings.
        if(playerSetPos && VariableScripts.PlayerSettingEnabled_1P && VariableScripts.PlayerSettingEnabled_2P)
        {
            optionCanvas.enabled = false;
            CountDown();
        }
            

        if(VariableScripts.GameStart)//ゲーム開始したら時間をカウントしていく
        {
            GameTimeCount();
        }

        //ゲームが終了したらリザルト画面の表示と塗り割合でスライダーを伸ばしていく。
        if(VariableScripts.GameFinish && !finishTextUpdate
         && ! VariableScripts.PlayerStatus_1P && !VariableScripts.PlayerStatus_2P)
        {
            GameFinish();
        }

        //テスト用
        if(Input.GetKeyDown(KeyCode.Q))
        {
            NextRoundSetting();
        }

        // Gallery clients do not run the player win branch, so their lamps follow the shared win
        // counters here instead.
        if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY)
        {
            if(win1PNumForGarrely != VariableScripts.WinNum_1P_int)
            {
                switch(VariableScripts.WinNum_1P_int)
                {
                    case 1:
                    winLump_1P_arr[0].color = Color.yellow;
                    break;
                    default:
                    break;
                }
                win1PNumForGarrely = VariableScripts.WinNum_1P_int;
            }

            if(win2PNumForGarrely != VariableScripts.WinNum_2P_int)
            {
                switch(VariableScripts.WinNum_2P_int)
                {
                    case 1:
                    winLump_2P_arr[0].color = Color.yellow;
                    break;
                    default:
                    break;
                }
                win2PNumForGarrely = VariableScripts.WinNum_2P_int;
            }
        }
    }
    
    /// <summary>
    /// Drives the pre-start sequence from the shared CountDownTime, which drops by the frame time
    /// on every call. Above 6 it shows the round title. From 5.5 down to 0.5 it shows the rounded
    /// number and ticks whenever that number changes. Around 0 it shows "Start!" and starts the
    /// game. Then it clears the text, and below -1 it stops itself by clearing playerSetPos.
    /// </summary>
    void CountDown()
    {
        VariableScripts.CountDownTime -= Time.deltaTime;

        // Kept true on every frame of the title phase, together with the cleared retry flags, so
        // the stage resets before the numbers appear.
        if(VariableScripts.CountDownTime >= 6)
        {

            VariableScripts.ResetStage = true;
            VariableScripts.Retry_1P = false;
            VariableScripts.Retry_2P = false;

            paintTheAreaText.text = "Paint the Area!";
            // NowRoundNum follows the number of rounds won so far (see NextRoundSetting), so a
            // drawn round shows the same title again.
            switch(VariableScripts.NowRoundNum)
            {
                case 0:
                    roundText.text = "Round 1";
                    roundAllTimeText.text = roundText.text;
                    break;
                case 1:
                    roundText.text = "Round 2";
                    roundAllTimeText.text = roundText.text;
                    break;
                case 2:
                    roundText.text = "Final Round";
                    roundAllTimeText.text = roundText.text;
                    break;
            }

            countdownText.rectTransform.localPosition = COUNTDOWNPOS;
        }
        else if(VariableScripts.CountDownTime > 0.5f && VariableScripts.CountDownTime <= 5.5f)
        {
            // "N0" rounds rather than truncates: at 4.7 seconds this shows "5", so each number
            // covers about one second.
            countdownText.text = VariableScripts.CountDownTime.ToString("N0");
            if(countDownTextFlag != countdownText.text)
            {
                countDownSE.Play();
                VariableScripts.ResetStage = true;
                VariableScripts.ScratchFlag = false;
                VariableScripts.PlayerSetPosition = false;
                countDownTextFlag = countdownText.text;
                // When "1" appears, painting is allowed again and the title texts are cleared a
                // second before "Start!".
                if(countDownTextFlag == "1")
                {
                    VariableScripts.ScratchFlag = true;
                    paintTheAreaText.text = "";
                    roundText.text = "";
                }
                
            }
            
        }
        else if(VariableScripts.CountDownTime > -0.5f && VariableScripts.CountDownTime <= 0.5f)
        {
            countdownText.text = "Start!";
            // Makes the flag hold "3" going into the game, so the final-seconds tick in
            // GameTimeCount plays only once the truncated remaining time reads something other
            // than "3".
            countDownTextFlag = "3";
            // This branch runs on many frames, so countDownFinish keeps the start sound to a
            // single play.
            if(!countDownFinish)
            {
                countDownSE.clip = countDownSE_Finish;
                countDownSE.Play();
                countDownFinish = true;
            }
            VariableScripts.PlayerStatus_1P = false;
            VariableScripts.PlayerStatus_2P = false;
            VariableScripts.GameStart = true;
            VariableScripts.CountDown_bool = false;

        }
        else if( VariableScripts.CountDownTime <= -0.3f && VariableScripts.CountDownTime >= -1.0f)
        {
            countdownText.text = "";
        }
        else if(VariableScripts.CountDownTime <= -1)
        {
            // Clearing playerSetPos and both setting flags removes the condition in Update, so
            // CountDown is not called again until the next round sets them.
            playerSetPos = false;
            VariableScripts.PlayerSettingEnabled_1P = false;
            VariableScripts.PlayerSettingEnabled_2P = false;
        }

    }
    /// <summary>
    /// Counts GameTime down during play. In the last three seconds it plays a tick each time the
    /// truncated whole second changes. At zero it shows "Finish!" and waits delayTime before
    /// handing over to GameFinish through the shared flags.
    /// </summary>
    void GameTimeCount()
    {
        colorRatioText_1P.text = Value_1P.ToString("N1") + "%";
        colorRatioText_2P.text = Value_2P.ToString("N1") + "%";

        VariableScripts.GameTime -= Time.deltaTime;

        if(VariableScripts.GameTime >= 0)
        {
            GameTimeText.text = VariableScripts.GameTime.ToString("N1") + "s";

            // With about 2.4 seconds left, the cast gives 2, so the tick plays once when the flag
            // moves from "3" to "2", and again for "1" and "0".
            if(VariableScripts.GameTime <= 3)
            {
                if(countDownTextFlag != ((int)VariableScripts.GameTime).ToString())
                {
                    countDownSE.clip = finishCountDownSE_Count;
                    countDownTextFlag = ((int)VariableScripts.GameTime).ToString();
                    countDownSE.Play();
                }
            }
        }

        if(VariableScripts.GameTime <= 0)
        {
            // ScratchFlag is cleared just below, so the finish sound plays on the first zero frame
            // only.
            if(VariableScripts.ScratchFlag)
            {
                countDownSE.clip = finishCountDownSE_Finish;
                countDownSE.Play();
            }
            countdownText.text = "Finish!";
            GameTimeText.text = "0.0s";
            delayTime -= Time.deltaTime;
            VariableScripts.ScratchFlag = false;
            if(delayTime <= 0)
            {
                VariableScripts.GameFinish = true;
                VariableScripts.GameStart = false;
            }
        }
    }

    /// <summary>
    /// Called every frame once the game has finished, until the result bars are full. Both bars use
    /// the sum of the two percentages as their maximum, so they split one shared scale. They fill
    /// in over two seconds: with 40% and time at 1 second, remap is 0.5 and the bar shows 20.
    /// </summary>
    void GameFinish()
    {

            //進行中判定をfalseにして、タップしても何も起こらないように
        VariableScripts.StandByOK_bool_1P = false;
        VariableScripts.StandByOK_bool_2P = false;

        float v_1P = round(VariableScripts.Value_1P / VariableScripts.MaxPixel);
        float v_2P = round(VariableScripts.Value_2P / VariableScripts.MaxPixel);

        VariableScripts.MaxPlayerCompleted = false;

        resultSliderObject_1P.SetActive(true);
        resultSliderObject_2P.SetActive(true);

        float maxValue = v_1P + v_2P;

        resultSlider_F.maxValue = maxValue;
        resultSlider_S.maxValue = maxValue;

        countdownText.text = "";

        if(time == 0)
        {
            GaugeChargeSE.Play();
            GetPlayerCube();
            ExitGames.Client.Photon.Hashtable p = PhotonNetwork.room.CustomProperties;
            string playerName_1P_ = (string)p[VariableScripts.KEY_PLAYERNAME_1P];
            string playerName_2P_ = (string)p[VariableScripts.KEY_PLAYERNAME_2P];

            // Names shorter than the limit keep their own length, because Substring would throw if
            // asked for more characters than the string has.
            int nameLen1 = MAXDISPLAYNAME;
            int nameLen2 = MAXDISPLAYNAME;

            if(playerName_1P_.Length < MAXDISPLAYNAME)
            {
                nameLen1 = playerName_1P_.Length;
            }

            if(playerName_2P_.Length < MAXDISPLAYNAME)
            {
                nameLen2 = playerName_2P_.Length;
            }

            resultMineText_1P.text = "- " + playerName_1P_.Substring(0,nameLen1) + " -";
            resultMineText_2P.text = "- " + playerName_2P_.Substring(0,nameLen2) + " -";
        }

        if(!finishTextUpdate)
        {
            time += Time.deltaTime;

            float remap = time/2f;
            resultSlider_F.value = v_1P * remap;
            resultSlider_S.value = v_2P * remap;

            resultcolorRatioText_1P.text = (v_1P * remap).ToString("N1") + "%";
            resultcolorRatioText_2P.text = (v_2P * remap).ToString("N1") + "%";

            // Snaps to the exact values on the last frame because remap can go past 1, then starts
            // the result coroutine and sets finishTextUpdate so that this block is left once and
            // for all.
            if(remap >= 1)
            {
                resultSlider_F.value = v_1P;
                resultSlider_S.value = v_2P;

                resultcolorRatioText_1P.text = v_1P.ToString("N1") + "%";
                resultcolorRatioText_2P.text = v_2P.ToString("N1") + "%";

                StartCoroutine("RelustTextUpdate");
                finishTextUpdate = true;
            }
        }
    }

    //リザルト画面の時に再度挑戦ボタン押されたらのリセット
    public void ResetValue()
    {
        // Unlike NextRoundSetting, this also zeroes the shared win counters and the round number,
        // greys every lamp and sends no RPC, so the match starts over from Round 1.
        playerSetPos = false;
        countDownFinish = false;
        finishTextUpdate = false;
        selectStageNum = false;
        fadeFlag = false;
            
        fadeTime = 0f;
        GameTimeText.text = MAXTIME;
        countdownText.text = "";
        totalDistanceText.text = "";
        battleOfNum = 0;
        delayTime = 2;
        time = 0;
        countdownText.color = Color.yellow;
        colorRatioText_1P.text = "0.0%";
        colorRatioText_2P.text = "0.0%";

        countDownSE.clip = countDownSE_Count;

        resultSliderObject_1P.SetActive(false);
        resultSliderObject_2P.SetActive(false);

        resultcolorRatioText_1P.text = "";
        resultcolorRatioText_2P.text = "";

        resultMineText_1P.text = "";
        resultMineText_2P.text = "";

        textReflection.ReflectionEnabled(false);
        resultEffectManager.CloseResultObject();

        countdownText.rectTransform.localPosition = COUNTDOWNPOS;//初期座標に戻す

        foreach(Image image in winLump_1P_arr)
        {
            image.color = Color.gray;
        }

        foreach(Image image in winLump_2P_arr)
        {
            image.color = Color.gray;
        }

        VariableScripts.WinNum_1P_int = 0;
        VariableScripts.WinNum_2P_int = 0;
        VariableScripts.NowRoundNum = 0;
        VariableScripts.CountDown_bool = false;
        roundAllTimeText.text = "Round 1";
    }
    
    /// <summary>
    /// Collects the root objects named "PlayerCube(Clone)" in the active scene. The list is rebuilt
    /// only while it holds fewer than two entries; after that the stored cubes are kept and the
    /// scan adds nothing.
    /// </summary>
    public void GetPlayerCube()
    {
        bool firstGetFlag = false;

        var s = UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        var rootObjects = s.GetRootGameObjects();

        if(playerCube.Count < 2)
        {
            playerCube = new List<GameObject>();
            firstGetFlag = true;
        }

        foreach(GameObject rootObject in rootObjects)
        {
            if(rootObject.name == "PlayerCube(Clone)")
            {
                if(firstGetFlag)
                {
                    playerCube.Add(rootObject);
                }
            }
        }
    }

    /// <summary>
    /// Stores the gaze distance that RelustTextUpdate prints on the player result screen.
    /// </summary>
    public void GetTotalDistsance(int distance)
    {
        totalDistance_int = distance;
    }

    /// <summary>
    /// Photon callback run when another client joins the room. When the newcomer is a player rather
    /// than a gallery client, the result screen and end buttons are cleared; the win counters and
    /// lamps are left as they are.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if(player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            GameTimeText.text = VariableScripts.GameTime.ToString("N1") + "s";
            countdownText.text = "";
            delayTime = 2;
            time = 0;
            countdownText.color = Color.yellow;
            finishTextUpdate = false;
            titleBtn.SetActive(false);
            retryBtn.SetActive(false);
            exitBtn.SetActive(false);

            resultSliderObject_1P.SetActive(false);
            resultSliderObject_2P.SetActive(false);

            resultcolorRatioText_1P.text = "";
            resultcolorRatioText_2P.text = "";

            resultMineText_1P.text = "";
            resultMineText_2P.text = "";

            textReflection.ReflectionEnabled(false);
            resultEffectManager.CloseResultObject();
        }
    }

    /// <summary>
    /// When a player client leaves, this clears the round state, fade and stage-pick flags, texts
    /// and lamps so the next match can go through the fade again. The shared win counters in
    /// VariableScripts are not touched here.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if(player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            
            playerSetPos = false;
            countDownFinish = false;
            finishTextUpdate = false;
            optionCanvas.enabled = false;
            selectStageNum = false;
            matchingTextBool = false;
            fadeFlag = false;
            fadeTime = 0f;
            countdownText.text = "";
            matchingText.text = "";
            totalDistanceText.text = "";

            battleOfNum = 0;

            delayTime = 2;
            time = 0;

            titleBtn.SetActive(false);
            retryBtn.SetActive(false);
            exitBtn.SetActive(false);

            resultSliderObject_1P.SetActive(false);
            resultSliderObject_2P.SetActive(false);

            resultcolorRatioText_1P.text = "";
            resultcolorRatioText_2P.text = "";

            resultMineText_1P.text = "";
            resultMineText_2P.text = "";
            

            GameTimeText.text = VariableScripts.GameTime.ToString("N1") + "s";
            colorRatioText_1P.text = "0.0%";
            colorRatioText_2P.text = "0.0%";

            countDownSE.clip = countDownSE_Count;
            paintTheAreaText.text = "";
            roundText.text = "";
            roundAllTimeText.text = "Round 1";
            
            countdownText.rectTransform.localPosition = COUNTDOWNPOS;

            textReflection.ReflectionEnabled(false);
            resultEffectManager.CloseResultObject();

            foreach(Image image in winLump_1P_arr)
            {
                image.color = Color.gray;
            }

            foreach(Image image in winLump_2P_arr)
            {
                image.color = Color.gray;
            }
        }
    }


    private void NextRoundSetting()
    {
        // Taking the round number from battleOfNum means a drawn round, which did not advance it,
        // is played again under the same title.
        VariableScripts.NowRoundNum = battleOfNum;
        VariableScripts.ScratchFlag = true;
        fadeFlag = false;
        playerSetPos = false;
        countDownFinish = false;
        finishTextUpdate = false;
        selectStageNum = false;

        fadeTime = 0f;
        countdownText.text = "";
        matchingText.text = "";
        totalDistanceText.text = "";
        countdownText.color = Color.yellow;
        delayTime = 2;
        time = 0;

        resultSliderObject_1P.SetActive(false);
        resultSliderObject_2P.SetActive(false);

        resultcolorRatioText_1P.text = "";
        resultcolorRatioText_2P.text = "";

        resultMineText_1P.text = "";
        resultMineText_2P.text = "";

        GameTimeText.text = MAXTIME;
        sliderManager.ResetSlider();
        colorRatioText_1P.text = "0.0%";
        colorRatioText_2P.text = "0.0%";
        countDownSE.clip = countDownSE_Count;
        paintTheAreaText.text = "";
        countdownText.rectTransform.localPosition = COUNTDOWNPOS;
        textReflection.ReflectionEnabled(false);
        resultEffectManager.CloseResultObject();


        // Sent to every client in the room, including this one, after the local state has been
        // reset.
        m_photonView.RPC("NextRound",PhotonTargets.All);

        // Uses the cubes collected by GetPlayerCube during GameFinish.
        foreach(GameObject player in playerCube)
        {
            player.GetComponent<PlayerStatus>().ResetValue();
        }
    }
    

    //生成した自分のキューブを動かせる位置まで移動する
    IEnumerator StartFadeOutAnimation()
    {
        // The first wait and fade-in cover the player cube moving into place; playerSetPos is set
        // only after both, so the countdown cannot begin under the fade.
        if(!matchingTextBool)
        {
            matchingTextBool = true;
        }
        yield return new WaitForSeconds(1);
        fade.FadeIn(1);
        yield return new WaitForSeconds(1);
        matchingText.text = "";
        // The options canvas opens only for player clients and only before the first decided
        // round.
        if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER && battleOfNum == 0)
        {
            optionCanvas.enabled = true;
        }
        playerSetPos = true;
        //任意のクライアントのみステージ番号をランダムに決める
        if(PhotonNetwork.isMasterClient)
        {
            if(!selectStageNum)
            {
                // Random.Range with ints excludes the upper bound, so the pick is a stage index
                // from 0 to stageNum - 1.
                VariableScripts.StageNum = Random.Range(0, stageNum);
                selectStageNum = true;
            }
        }

        fade.gameObject.SetActive(false);
        fade.gameObject.SetActive(true);
        fade.FadeOut(1);
        yield return new WaitForSeconds(1);
    }

    IEnumerator StartFadeInAnimation()
    {
        yield return null;
    }
    /// <summary>
    /// Decides the round from the same truncated percentages shown on the bars, so two values equal
    /// to one decimal place count as a draw. It waits one second, moves the text to the result
    /// position, shows win, lose or draw for this client's role, lights the winner's lamp, and then
    /// starts DelayNextRound.
    /// </summary>
    IEnumerator RelustTextUpdate()
    {
        float rv_1P = round(VariableScripts.Value_1P / VariableScripts.MaxPixel);
        float rv_2P = round(VariableScripts.Value_2P / VariableScripts.MaxPixel);
        // Read before any increment, so they index the lamp for this win: a first win lights index
        // 0.
        int winNum_1P = VariableScripts.WinNum_1P_int;
        int winNum_2P = VariableScripts.WinNum_2P_int;

        //次のラウンドに行く判断
        if(rv_1P != rv_2P)
        {
            VariableScripts.NowRoundNum++;
            battleOfNum++;
        }


        countdownText.text = "";
        yield return new WaitForSeconds(1);//結果が見えるまで1秒待つ
        countdownText.rectTransform.localPosition = RESULTPOS;
        if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            // The master client is player 1: 1P's share being higher means this client won.
            if(PhotonNetwork.isMasterClient)
            {
                if(rv_1P > rv_2P)
                {
                    countdownText.text = "YOU WIN!";

                    textReflection.ReflectionEnabled(true);

                    countDownSE.clip = winSE;
                    countDownSE.Play();

                    winLump_1P_arr[winNum_1P].color = Color.yellow;
                    winLumpParticle_1P_arr[winNum_1P].Play();
                    // Only the master branch increments the shared win counters here; the other
                    // player branch and the gallery branch just light the lamps.
                    VariableScripts.WinNum_1P_int++;
                    resultEffectManager.ShowResultObject("win");
                }
                else if(rv_1P < rv_2P)
                {
                    countdownText.text = "<color=#00a1e9>YOU LOSE...</color>";
                    
                    countdownText.color = Color.cyan;
                    countDownSE.clip = loseSE;

                    winLump_2P_arr[winNum_2P].color = Color.yellow;
                    winLumpParticle_2P_arr[winNum_2P].Play();
                    VariableScripts.WinNum_2P_int++;

                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("lose");
                }
                else//引き分けの場合
                {
                    countdownText.text = "<color=#00FF00>Draw.</color>";
                    countdownText.color = Color.green;
                    countDownSE.clip = drawSE;
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("draw");
                }
            }
            else if(!PhotonNetwork.isMasterClient)
            {
                // On the other player client the roles are reversed: 1P's share being higher means
                // this client lost.
                if(rv_1P > rv_2P)
                {
                    countdownText.text = "<color=#00a1e9>YOU LOSE...</color>";
                    countdownText.color = Color.cyan;
                    countDownSE.clip = loseSE;

                    winLump_1P_arr[winNum_1P].color = Color.yellow;
                    winLumpParticle_1P_arr[winNum_1P].Play();
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("lose");
                }
                else if(rv_1P < rv_2P)
                {
                    countdownText.text = "YOU WIN!";
                    textReflection.ReflectionEnabled(true);
                    countDownSE.clip = winSE;


                    winLump_2P_arr[winNum_2P].color = Color.yellow;
                    winLumpParticle_2P_arr[winNum_2P].Play();
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("win");
                }
                else//引き分けの場合
                {
                    countdownText.text = "<color=#00FF00>Draw.</color>";
                    countdownText.color = Color.green;
                    countDownSE.clip = drawSE;
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("draw");
                }
            }
            totalDistanceText.text = "Gaze Distance\n" + totalDistance_int.ToString() + "[px]";
        }
        else if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY)
        {
            // Gallery clients show the winner's name from the room properties, cut to
            // MAXDISPLAYNAME characters, instead of win or lose text.
            ExitGames.Client.Photon.Hashtable p = PhotonNetwork.room.CustomProperties;
            string playerName_1P_ = (string)p[VariableScripts.KEY_PLAYERNAME_1P];
            string playerName_2P_ = (string)p[VariableScripts.KEY_PLAYERNAME_2P];

            
            int nameLen1 = MAXDISPLAYNAME;
            int nameLen2 = MAXDISPLAYNAME;

            if(playerName_1P_.Length < MAXDISPLAYNAME)
            {
                nameLen1 = playerName_1P_.Length;
            }

            if(playerName_2P_.Length < MAXDISPLAYNAME)
            {
                nameLen2 = playerName_2P_.Length;
            }
            if(rv_1P > rv_2P)
            {
                string playerName = "<color=#FFFF00>";
                countdownText.text = playerName + playerName_1P_.Substring(0,nameLen1) + " WIN!</color>";
                textReflection.ReflectionEnabled(true);
                winLump_1P_arr[winNum_1P].color = Color.yellow;
                winLumpParticle_1P_arr[winNum_1P].Play();
                countDownSE.clip = winSE;
                countDownSE.Play(); 
            }
            else if(rv_1P < rv_2P)
            {
                string playerName = "<color=#FFFF00>";
                countdownText.text = playerName + playerName_2P_.Substring(0,nameLen2) + " WIN!</color>";
                textReflection.ReflectionEnabled(true);
                winLump_2P_arr[winNum_2P].color = Color.yellow;
                winLumpParticle_2P_arr[winNum_2P].Play();
                countDownSE.clip = winSE;
                countDownSE.Play();
            }
            else//引き分けの場合
            {
                countdownText.text = "<color=#00FF00>Draw.</color>";
                countdownText.color = Color.green;
                countDownSE.clip = drawSE;
                countDownSE.Play();
            }
        }
        StartCoroutine(DelayNextRound());

    }

    /// <summary>
    /// Two seconds after the result, another round starts while fewer than MAXBATTLE rounds have
    /// been decided and neither player has reached needWinNum wins. For example, 1P winning the
    /// first two rounds makes its count 2 and ends the match. Otherwise the title, retry and exit
    /// buttons appear on player clients only.
    /// </summary>
    IEnumerator DelayNextRound()
    {
        yield return new WaitForSeconds(2);
        if(battleOfNum < MAXBATTLE && VariableScripts.WinNum_1P_int != needWinNum && VariableScripts.WinNum_2P_int != needWinNum)
        {
            NextRoundSetting();
        }
        else
        {
            if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
            {
                titleBtn.SetActive(true);
                retryBtn.SetActive(true);
                exitBtn.SetActive(true);
            }
        }
    }


}

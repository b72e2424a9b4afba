/*
 * Runs one round of a networked two-player painting match: the fade, the countdown, the game
 * clock, the live per-player scores and the animated result. The steps are coordinated through
 * static flags and counters on VariableScripts, which other scripts also set. Update recomputes
 * both scores every frame and then advances through the phases as those flags allow.
 * PlayerSetPosition starts the fade coroutine, which sets playerSetPos so CountDown runs once both
 * setting flags are on; CountDown sets GameStart so GameTimeCount runs; GameTimeCount sets
 * GameFinish so GameFinish animates the gauges and starts RelustTextUpdate. ResetValue and the
 * Photon join and leave callbacks return the UI to its pre-round state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class TimeManager_NotPaintTheAreaMode : MonoBehaviour
{
    #region 変数定義

    /// <summary>
    /// Divisor scales for the pixel-count score, picked by exact brush size in Calc_Value_1P and
    /// Calc_Value_2P; a larger brush gets a larger factor, so the same counter difference scores
    /// lower.
    /// </summary>
    private const float DEBUFF_3L = 1.125f;
    private const float DEBUFF_2L = 0.937f;
    private const float DEBUFF_L = 0.730f;
    private const float DEBUFF_M = 0.547f;
    private const float DEBUFF_S = 0.365f;
    /// <summary>
    /// Numeric format with one decimal, used for the scores and the clock.
    /// </summary>
    private const string ROUND = "N1";
    private const string RESETSCORE = "0.0";
    private Vector3 COUNTDOWNPOS = new Vector3(0, 0, 0);
    private Vector3 RESULTPOS = new Vector3(0, 70, 0);
    /// <summary>
    /// Overwritten in Start with the configured game time; ResetValue puts this string back on the
    /// clock.
    /// </summary>
    private string MAXTIME = "60.0s";
    /// <summary>
    /// Player names longer than this are cut to their first ten characters in the result labels.
    /// </summary>
    private const int MAXDISPLAYNAME = 10;

    [SerializeField]
    private int stageNum;
    [SerializeField]
    private TMP_Text countdownText;
    [SerializeField]
    private TMP_Text colorRatioText_1P;
    [SerializeField]
    private TMP_Text colorRatioText_2P;
    [SerializeField]
    private TMP_Text traceLineText;
    [SerializeField]
    private TMP_Text GameTimeText;
    [SerializeField]
    private TMP_Text resultMineText_1P;
    [SerializeField]
    private TMP_Text resultMineText_2P;
    [SerializeField]
    private TMP_Text resultcolorRatioText_1P;
    [SerializeField]
    private TMP_Text resultcolorRatioText_2P;
    [SerializeField]
    private Canvas optionCanvas;
    [SerializeField]
    private GameObject resultSliderObject_1P;
    [SerializeField]
    private GameObject resultSliderObject_2P;
    [SerializeField]
    private GameObject titleBtn;
    [SerializeField]
    private GameObject exitBtn;
    [SerializeField]
    private GameObject retryBtn;
    [SerializeField]
    private AudioSource countDownSE;
    [SerializeField]
    private AudioSource GaugeChargeSE;
    [SerializeField]
    private AudioClip countDownSE_Count;
    [SerializeField]
    private AudioClip countDownSE_Finish;
    [SerializeField]
    private AudioClip finishCountDownSE_Count;
    [SerializeField]
    private AudioClip finishCountDownSE_Finish;
    [SerializeField]
    private AudioClip winSE;
    [SerializeField]
    private AudioClip loseSE;
    [SerializeField]
    private AudioClip drawSE;
    [SerializeField]
    private TextReflection textReflection;
    [SerializeField]
    private Image FadeImage;
    [SerializeField]
    private TMP_Text matchingText;
    [SerializeField]
    private Canvas fadeCanvas;
    [SerializeField]
    private Fade fade;
    [SerializeField]
    private TMP_Text totalDistanceText;
    [SerializeField]
    private ResultEffectManager resultEffectManager;

    /// <summary>
    /// Build index of the active scene; it doubles as the scoring mode passed to Calc_Value_1P and
    /// Calc_Value_2P.
    /// </summary>
    private int sceneNum;

    private float Value_1P;
    private float Value_2P;

    /// <summary>
    /// Seconds to wait after the round ends before GameFinish is raised; reset to 2 for every
    /// round.
    /// </summary>
    private float delayTime;
    /// <summary>
    /// Elapsed time of the result gauge animation; a value of zero marks the first GameFinish
    /// frame.
    /// </summary>
    private float time;
    /// <summary>
    /// Last score computed before the finish flag was set, returned unchanged afterwards so the
    /// results stay frozen.
    /// </summary>
    private float ram_F;
    private float ram_S;

    private bool fadeFlag;
    private bool matchingTextBool;
    private bool playerSetPos;
    private bool finishTextUpdate;
    private bool countDownFinish;
    private bool selectStageNum;

    /// <summary>
    /// Last countdown digit shown, compared against each new digit so every tick's sound plays only
    /// once.
    /// </summary>
    private string countDownTextFlag;
    private string modeText;

    private Slider resultSlider_F;
    private Slider resultSlider_S;

    private PhotonView m_photonView;

    private string playerName_1P;
    private string playerName_2P;
    private int totalDistance_int;
    #endregion

    #region スコア計算
    private float round(float f) {
        // Turns a 0–1 ratio into a percentage with one decimal by truncating: 0.54794 becomes 547
        // thousandths and then 54.7.
        return ((int)(f * 1000)) / 10.0f;
    }
    /// <summary>
    /// プレイヤー１の塗りつぶしゲージの計算
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    private float Calc_Value_1P(int num)
    {
        float ram = 0.0f;
        // Once the round has finished the calculation is skipped and the cached ram_F is returned,
        // so the results read the same score every frame.
        if (!VariableScripts.GameFinish)
        {
            float debuff = 0.0f;
            switch (VariableScripts.BrushSize_1P)
            {
                case 1.5f:
                    debuff = DEBUFF_3L;
                    break;
                case 1.25f:
                    debuff = DEBUFF_2L;
                    break;
                case 1.0f:
                    debuff = DEBUFF_L;
                    break;
                case 0.75f:
                    debuff = DEBUFF_M;
                    break;
                case 0.5f:
                    debuff = DEBUFF_S;
                    break;
            }

            // num is the scene build index. Index 2 divides the black-counter minus white-counter
            // difference by the brush-scaled black pixel count, index 3 divides the white-counter
            // minus other-counter difference by half of MaxPixel, and any other index leaves the
            // score at zero.
            switch (num)
            {
                case 2:
                    float blackPixelCount = VariableScripts.BlackPixelCount * debuff;
                    // Example: BlackPixelCount 10000 with brush size 1.0 gives a divisor of 7300;
                    // counters of 5000 and 1000 give 4000 / 7300 ≈ 0.548, which is shown as 54.7P.
                    ram = (VariableScripts.BlackCounter_1P - VariableScripts.WhiteCounter_1P) / blackPixelCount;
                    break;
                case 3:
                    float maxPixel = VariableScripts.MaxPixel / 2.0f;
                    ram = (VariableScripts.WhiteCounter_1P - VariableScripts.OtherCounter_1P) / maxPixel;
                    Debug.Log("WhiteCount : " + VariableScripts.WhiteCounter_1P);
                    break;
            }
            // Clamping keeps the gauge between 0 and 100 points when the subtracted counter is
            // larger or the counted area goes past its target.
            if (ram < 0.0f)
            {
                ram = 0.0f;
            }
            else if (ram >= 1.0f)
            {
                ram = 1.0f;
            }
            ram = round(ram);
            ram_F = ram;
        }
        return ram_F;
    }

    /// <summary>
    /// プレイヤー２の塗りつぶしゲージの計算
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    private float Calc_Value_2P(int num)
    {
        float ram = 0.0f;
        // Same calculation as Calc_Value_1P, using the 2P brush size and counters and caching the
        // result in ram_S.
        if (!VariableScripts.GameFinish)
        {
            float debuff = 0.0f;
            switch (VariableScripts.BrushSize_2P)
            {
                case 1.5f:
                    debuff = DEBUFF_3L;
                    break;
                case 1.25f:
                    debuff = DEBUFF_2L;
                    break;
                case 1.0f:
                    debuff = DEBUFF_L;
                    break;
                case 0.75f:
                    debuff = DEBUFF_M;
                    break;
                case 0.5f:
                    debuff = DEBUFF_S;
                    break;
            }

            switch (num)
            {
                case 2:
                    float blackPixelCount = VariableScripts.BlackPixelCount * debuff;
                    ram = (VariableScripts.BlackCounter_2P - VariableScripts.WhiteCounter_2P) / blackPixelCount;
                    break;
                case 3:
                    float maxPixel = VariableScripts.MaxPixel / 2.0f;
                    ram = (VariableScripts.WhiteCounter_2P - VariableScripts.OtherCounter_2P) / maxPixel;
                    Debug.Log("f : " + ram);
                    Debug.Log("WS : " + VariableScripts.WhiteCounter_2P);
                    Debug.Log("OS : " + VariableScripts.OtherCounter_2P);
                    break;
            }
            if (ram < 0.0f)
            {
                ram = 0.0f;
            }
            else if (ram >= 1.0f)
            {
                ram = 1.0f;
            }
            ram = round(ram);
            ram_S = ram;
        }
        return ram_S;
    }
    #endregion

    #region 処理
    /// <summary>
    /// ゲームの基本的な処理
    /// </summary>
    private void Start()
    {
        m_photonView = GetComponent<PhotonView>();

        sceneNum = SceneManager.GetActiveScene().buildIndex;
        Value_1P = 0.0f;
        Value_2P = 0.0f;

        delayTime = 2.0f;
        time = 0.0f;

        totalDistance_int = 0;

        playerSetPos = false;
        finishTextUpdate = false;
        countDownFinish = false;
        selectStageNum = false;

        fadeFlag = false;
        matchingTextBool = false;

        playerName_1P = "";
        playerName_2P = "";

        countDownTextFlag = "";

        colorRatioText_1P.text = Value_1P.ToString(ROUND) + "P";
        colorRatioText_2P.text = Value_2P.ToString(ROUND) + "P";

        resultSlider_F = resultSliderObject_1P.GetComponent<Slider>();
        resultSlider_S = resultSliderObject_2P.GetComponent<Slider>();

        if (sceneNum == (int)SceneName.TLL)
        {
            modeText = "Trace Line!";
        }
        else if (sceneNum == (int)SceneName.PT)
        {
            modeText = "Paint the Shape!";
        }

        // MAXTIME is captured here, before GameTimeCount starts lowering GameTime, so it keeps the
        // full round length.
        MAXTIME = VariableScripts.GameTime.ToString(ROUND) + "s";
    }

    private void Update()
    {
        // Scores are recomputed every frame, even before the countdown, so the HUD and the result
        // follow the shared counters.
        Value_1P = Calc_Value_1P(sceneNum);
        Value_2P = Calc_Value_2P(sceneNum);

        // fadeFlag lets the fade coroutine start only once per round; ResetValue and a player
        // leaving clear it.
        if (VariableScripts.PlayerSetPosition && !fadeFlag)
        {

            StartCoroutine("StartFadeOutAnimation");
            fadeFlag = true;
        }

        //カウントダウン
        if (playerSetPos && VariableScripts.PlayerSettingEnabled_1P && VariableScripts.PlayerSettingEnabled_2P)
        {
            // Hides the options while counting down; CountDown keeps being called each frame until
            // it clears playerSetPos and both setting flags after -1.0 seconds.
            optionCanvas.enabled = false;
            CountDown();
        }

        //ゲーム中時間のカウント処理
        if (VariableScripts.GameStart)
        {
            GameTimeCount();
        }

        // Runs every frame until the finished gauge animation sets finishTextUpdate, and waits for
        // both player status flags to be false.
        if (VariableScripts.GameFinish && !finishTextUpdate && !VariableScripts.PlayerStatus_1P
        && !VariableScripts.PlayerStatus_2P)
        {
            GameFinish();
        }
    }

    /// <summary>
    /// カウントダウンの処理
    /// </summary>
    private void CountDown()
    {
        // CountDownTime is a shared static lowered each frame while this runs. Each branch below
        // covers one time window, and no branch matches between 5.5 and 6.
        VariableScripts.CountDownTime -= Time.deltaTime;
        if (VariableScripts.CountDownTime >= 6.0f)
        {
            // While the time is six seconds or more, the stage reset is requested every frame and
            // the mode title is shown.
            VariableScripts.ResetStage = true;

            VariableScripts.Retry_1P = false;
            VariableScripts.Retry_2P = false;
            traceLineText.text = modeText;
            countdownText.rectTransform.localPosition = COUNTDOWNPOS;
        }
        else if (VariableScripts.CountDownTime > 0.5f && VariableScripts.CountDownTime <= 5.5f)
        {
            // "N0" rounds to a whole number, so 4.6 shows "5" and each digit stays for about one
            // second.
            countdownText.text = VariableScripts.CountDownTime.ToString("N0");
            if (countDownTextFlag != countdownText.text)
            {
                // Runs once per new digit: it plays the tick and requests the stage reset again.
                countDownSE.Play();
                VariableScripts.ResetStage = true;
                VariableScripts.ScratchFlag = false;
                VariableScripts.PlayerSetPosition = false;
                countDownTextFlag = countdownText.text;
                // The "1" window, from about 0.5 to 1.5 seconds, turns scratching on and hides the
                // mode title.
                if (countDownTextFlag == "1")
                {
                    VariableScripts.ScratchFlag = true;
                    traceLineText.text = "";
                }
            }
        }
        else if (VariableScripts.CountDownTime > -0.5f && VariableScripts.CountDownTime <= 0.5f)
        {
            countdownText.text = "Start!";
            // Replaces the leftover "1" so it does not suppress the one-second tick in
            // GameTimeCount's final countdown, which compares against this same field.
            countDownTextFlag = "3";
            // This window spans several frames, so countDownFinish keeps the start sound to a
            // single play.
            if (!countDownFinish)
            {
                countDownSE.clip = countDownSE_Finish;
                countDownSE.Play();
                countDownFinish = true;
            }
            VariableScripts.PlayerStatus_1P = false;
            VariableScripts.PlayerStatus_2P = false;
            VariableScripts.GameStart = true;
        }
        else if (VariableScripts.CountDownTime <= -0.3f && VariableScripts.CountDownTime >= -1.0f)
        {
            // Reached between -0.3 and -1.0; from -0.5 to -0.3 no branch matches, so "Start!"
            // stays visible until then.
            countdownText.text = "";
        }
        else if (VariableScripts.CountDownTime <= -1.0f)
        {
            // Clearing these stops Update from calling CountDown until the next round sets them
            // again.
            playerSetPos = false;
            VariableScripts.PlayerSettingEnabled_1P = false;
            VariableScripts.PlayerSettingEnabled_2P = false;
        }
    }

    /// <summary>
    /// ゲーム中の処理
    /// </summary>
    private void GameTimeCount()
    {
        colorRatioText_1P.text = Value_1P.ToString(ROUND) + "P";
        colorRatioText_2P.text = Value_2P.ToString(ROUND) + "P";

        // The clock stops once both players have reached the goal.
        if (!VariableScripts.PlayerGoal_1P || !VariableScripts.PlayerGoal_2P) 
        {
            VariableScripts.GameTime -= Time.deltaTime;
        }
        // Negative remaining time is not displayed; the finish branch shows 0.0s instead.
        if (VariableScripts.GameTime >= 0)
        {
            GameTimeText.text = VariableScripts.GameTime.ToString(ROUND) + "s";
            if (VariableScripts.GameTime <= 3)
            {
                Debug.Log("Time : " + ((int)VariableScripts.GameTime).ToString());
                // Truncating to an int gives "2", "1" and "0" over the last three seconds, so a
                // tick plays whenever the whole second changes.
                if (countDownTextFlag != ((int)VariableScripts.GameTime).ToString())
                {
                    countDownSE.clip = finishCountDownSE_Count;
                    countDownTextFlag = ((int)VariableScripts.GameTime).ToString();
                    countDownSE.Play();
                }
            }
        }
        if (VariableScripts.GameTime <= 0 || 
        (VariableScripts.PlayerGoal_1P && VariableScripts.PlayerGoal_2P))
        {
            // ScratchFlag is cleared a few lines below, so the finish sound plays on the first
            // finish frame only.
            if (VariableScripts.ScratchFlag)
            {
                countDownSE.clip = finishCountDownSE_Finish;
                countDownSE.Play();
            }
            countdownText.text = "Finish!";
            GameTimeText.text = "0.0s";
            // The finish branch keeps running for two more seconds of frames before GameFinish is
            // raised; clearing GameStart then stops calls to this method.
            delayTime -= Time.deltaTime;
            VariableScripts.ScratchFlag = false;
            if(delayTime <= 0)
            {
                VariableScripts.GameFinish = true;
                VariableScripts.GameStart = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// ゲーム終了時の処理
    /// </summary>
    private void GameFinish()
    {
        VariableScripts.StandByOK_bool_1P = false;
        VariableScripts.StandByOK_bool_2P = false;

        // The scores are frozen by now, because Calc_Value_1P and Calc_Value_2P return their
        // cached values once GameFinish is set.
        float FG_Num = Calc_Value_1P(sceneNum);
        float SG_Num = Calc_Value_2P(sceneNum);

        VariableScripts.MaxPlayerCompleted = false;

        resultSliderObject_1P.SetActive(true);
        resultSliderObject_2P.SetActive(true);

        // Both sliders use the combined score as their maximum, so 60 and 40 points fill 60% and
        // 40% of their bars.
        float total = FG_Num + SG_Num;
        resultSlider_F.maxValue = total;
        resultSlider_S.maxValue = total;

        countdownText.text = "";
        // time is zero only on the first call, so the charge sound and the name labels are set
        // once.
        if (time == 0.0f)
        {
            GaugeChargeSE.Play();
            Hashtable playerName = PhotonNetwork.room.CustomProperties;
            string firstPaintPlayerName = (string)playerName[VariableScripts.KEY_PLAYERNAME_1P];
            string secondPaintPlayerName = (string)playerName[VariableScripts.KEY_PLAYERNAME_2P];

            

            int firstIntMaxlength = MAXDISPLAYNAME;
            int secondIntMaxLength = MAXDISPLAYNAME;

            // Names shorter than ten characters keep their full length, which keeps Substring in
            // range.
            if (firstPaintPlayerName.Length < firstIntMaxlength)
            {
                firstIntMaxlength = firstPaintPlayerName.Length;
            }

            if (secondPaintPlayerName.Length < secondIntMaxLength)
            {
                secondIntMaxLength = secondPaintPlayerName.Length;
            }

            resultMineText_1P.text = "- " + firstPaintPlayerName.Substring(0,firstIntMaxlength) + " -";
            resultMineText_2P.text = "- " + secondPaintPlayerName.Substring(0, secondIntMaxLength) + " -";
        }

        if (!finishTextUpdate)
        {
            time += Time.deltaTime;
            // The gauge takes two seconds to fill: after one second, a final score of 60 shows
            // 30.0P.
            float ram = time / 2.0f;

            resultSlider_F.value = FG_Num * ram;
            resultSlider_S.value = SG_Num * ram;
            resultcolorRatioText_1P.text = (FG_Num * ram).ToString(ROUND) + "P";
            resultcolorRatioText_2P.text = (SG_Num * ram).ToString(ROUND) + "P";
            // At the end the exact final values replace the scaled ones, the result coroutine
            // starts, and finishTextUpdate stops further calls from Update.
            if (ram >= 1)
            {
                resultSlider_F.value = FG_Num;
                resultSlider_S.value = SG_Num;
                resultcolorRatioText_1P.text = FG_Num.ToString(ROUND) + "P";
                resultcolorRatioText_2P.text = SG_Num.ToString(ROUND) + "P";
                StartCoroutine("RelustTextUpdate");
                finishTextUpdate = true;
            }
        }
    }

    #region リトライ
    /// <summary>
    /// リトライの時配置位置をリセットする
    /// </summary>
    public void ResetValue()
    {
        // Returns the flags and result UI to their pre-round state so the fade and countdown can
        // run again. matchingTextBool stays set, so the fade canvas refresh at the start of
        // StartFadeOutAnimation is skipped on a retry.
        playerSetPos = false;
        countDownFinish = false;
        finishTextUpdate = false;
        selectStageNum = false;
        fadeFlag = false;

        // Only the alpha is zeroed; the image keeps its color.
        FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, 0);

        GameTimeText.text = MAXTIME;
        countdownText.text = "";
        totalDistanceText.text = "";
        delayTime = 2.0f;
        time = 0.0f;
        // The color is restored because the lose and draw results change it.
        countdownText.color = Color.yellow;
        colorRatioText_1P.text = "0.0P";
        colorRatioText_2P.text = "0.0P";
        countDownSE.clip = countDownSE_Count;
        resultSliderObject_1P.SetActive(false);
        resultSliderObject_2P.SetActive(false);
        resultcolorRatioText_1P.text = "";
        resultcolorRatioText_2P.text = "";
        resultMineText_1P.text = "";
        resultMineText_2P.text = "";
        textReflection.ReflectionEnabled(false);
        resultEffectManager.CloseResultObject();
        countdownText.rectTransform.localPosition = COUNTDOWNPOS;
    }
    #endregion

    #region カットイン
    /// <summary>
    /// 自分のプレイヤーオブジェクトを探し、リザルトに自分の表示を設定する
    /// </summary>
    public void GetPlayerCube()
    {
        Scene scene = new Scene();
        scene = SceneManager.GetSceneByBuildIndex(SceneManager.GetActiveScene().buildIndex);
        // Scans the root objects of the active scene for a locally owned player cube, and only
        // when the local client has the player role.
        foreach (GameObject name in scene.GetRootGameObjects())
        {
            if (name.name == "PlayerCube(Clone)" && 
                name.GetComponent<PhotonView>().isMine &&
                    PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
            {
                // PlayerId 1 labels the 1P result and 2 labels the 2P result, and other ids change
                // nothing. GameFinish writes the room's names into the same labels on its first
                // frame, so whichever runs later sets the label.
                switch (name.GetComponent<PhotonView>().PlayerId)
                {
                    case 1:
                        resultMineText_1P.text = "- You -";
                        break;
                    case 2:
                        resultMineText_2P.text = "- You -";
                        break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// リザルトで表示する合計移動距離を獲得する
    /// </summary>
    /// <param name="distance"></param>
    public void GetTotalDistsance(int distance)
    {
        // Stored for the distance line that RelustTextUpdate shows.
        totalDistance_int = distance;
    }

    /// <summary>
    /// プレイヤーが入室した時の処理
    /// </summary>
    /// <param name="player"></param>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        // Photon calls this when another client joins. NickName carries the role, so only a
        // joining client with the player role clears the previous result and hides the buttons.
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            // The clock shows the current shared GameTime rather than MAXTIME.
            GameTimeText.text = VariableScripts.GameTime.ToString(ROUND) + "s";
            countdownText.text = "";
            delayTime = 2.0f;
            time = 0.0f;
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
    /// プレイヤーが退室した時の処理
    /// </summary>
    /// <param name="player"></param>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // A leaving player triggers a fuller reset than ResetValue: it also clears
        // matchingTextBool, the mode title and the options canvas and hides the buttons, so the
        // next round starts again from the fade.
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            playerSetPos = false;
            countDownFinish = false;
            finishTextUpdate = false;
            optionCanvas.enabled = false;
            selectStageNum = false;
            matchingTextBool = false;
            fadeFlag = false;
            titleBtn.SetActive(false);
            retryBtn.SetActive(false);
            exitBtn.SetActive(false);
            resultSliderObject_1P.SetActive(false);
            resultSliderObject_2P.SetActive(false);
            resultcolorRatioText_1P.text = "";
            resultcolorRatioText_2P.text = "";
            resultMineText_1P.text = "";
            resultMineText_2P.text = "";
            totalDistanceText.text = "";
            FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, 0);
            delayTime = 2.0f;
            countdownText.text = "";
            time = 0.0f;
            GameTimeText.text = VariableScripts.GameTime.ToString(ROUND) + "s";
            colorRatioText_1P.text = "0.0P";
            colorRatioText_2P.text = "0.0P";
            countDownSE.clip = countDownSE_Count;
            traceLineText.text = "";
            countdownText.rectTransform.localPosition = COUNTDOWNPOS;
            textReflection.ReflectionEnabled(false);
            resultEffectManager.CloseResultObject();
        }
    }

    /// <summary>
    /// フェード時の処理
    /// </summary>
    /// <returns></returns>
    IEnumerator StartFadeOutAnimation()
    {
        // The fade canvas is disabled and re-enabled only on the first run, guarded by
        // matchingTextBool.
        if (!matchingTextBool)
        {
            fadeCanvas.enabled = false;
            fadeCanvas.enabled = true;
            matchingTextBool = true;
        }
        // The sequence takes about three seconds: wait one second, fade in over one second, change
        // the round state behind the fade, then fade out over one second.
        yield return new WaitForSeconds(1.0f);
        fade.FadeIn(1.0f);
        yield return new WaitForSeconds(1.0f);
        matchingText.text = "";
        if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            // Only clients with the player role get the options canvas.
            optionCanvas.enabled = true;
        }
        fadeCanvas.enabled = false;
        fadeCanvas.enabled = true;
        // From here Update can run the countdown once both setting flags are on.
        playerSetPos = true;
        // Only the master client picks the stage, once per round. The int overload of Random.Range
        // excludes its upper bound, so the index runs from 0 to stageNum - 1.
        if (PhotonNetwork.isMasterClient && !selectStageNum)
        {
            VariableScripts.StageNum = Random.Range(0, stageNum);
            selectStageNum = true;
        }
        fade.gameObject.SetActive(false);
        fade.gameObject.SetActive(true);
        fade.FadeOut(1.0f);
        yield return new WaitForSeconds(1.0f);
    }
    IEnumerator StartFadeInAnimation()
    {
        yield return null;
    }

    /// <summary>
    /// リザルトの表示処理 
    /// </summary>
    /// <returns></returns>
    IEnumerator RelustTextUpdate()
    {
        // Reads the frozen final scores.
        float FG = Calc_Value_1P(sceneNum);
        float SG = Calc_Value_2P(sceneNum);

        countdownText.text = "";
        // A one-second pause with empty text separates the gauge animation from the verdict.
        yield return new WaitForSeconds(1.0f);
        countdownText.rectTransform.localPosition = RESULTPOS;
        // Players get the buttons and a verdict from their own side, gallery clients get the
        // winner's name, and any other role sees nothing from here.
        if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            titleBtn.SetActive(true);
            retryBtn.SetActive(true);
            exitBtn.SetActive(true);

            // The master client is read as 1P: a higher 1P score is a win on the master and a loss
            // on the other client, and the branch below mirrors the same comparison.
            if(PhotonNetwork.isMasterClient)
            {
                if (FG > SG)
                {
                    countdownText.text = "YOU WIN!";
                    textReflection.ReflectionEnabled(true);
                    resultEffectManager.ShowResultObject("win");
                    countDownSE.clip = winSE;
                    countDownSE.Play();
                }
                else if (FG < SG)
                {
                    countdownText.text = "<color=#00a1e9>YOU LOSE...</color>";
                    countdownText.color = Color.cyan;
                    countDownSE.clip = loseSE;
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("lose");
                }
                else
                {
                    countdownText.text = "<color=#00FF00>Draw.</color>";
                    countdownText.color = Color.green;
                    countDownSE.clip = drawSE;
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("draw");
                }
            }
            else if (!PhotonNetwork.isMasterClient)
            {
                if (FG > SG)
                {
                    countdownText.text = "<color=#00a1e9>YOU LOSE...</color>";
                    countdownText.color = Color.cyan;
                    countDownSE.clip = loseSE;
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("lose");
                }
                else if (FG < SG)
                {
                    countdownText.text = "YOU WIN!";
                    textReflection.ReflectionEnabled(true);
                    countDownSE.clip = winSE;
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("win");
                }
                else
                {
                    countdownText.text = "<color=#00FF00>Draw.</color>";
                    countdownText.color = Color.green;
                    countDownSE.clip = drawSE;
                    countDownSE.Play();
                    resultEffectManager.ShowResultObject("draw");
                }
            }
            // Shows the total passed to GetTotalDistsance, or 0 if it was not called since Start.
            totalDistanceText.text = "Gaze Distance\n" + totalDistance_int.ToString() + "[px]";
        }
        else if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY)
        {
            Hashtable playerName = PhotonNetwork.room.CustomProperties;
            string firstPaintPlayerName = (string)playerName[VariableScripts.KEY_PLAYERNAME_1P];
            string secondPaintPlayerName = (string)playerName[VariableScripts.KEY_PLAYERNAME_2P];

            int firstIntMaxlength = MAXDISPLAYNAME;
            int secondIntMaxLength = MAXDISPLAYNAME;

            // Same ten-character cut as in GameFinish.
            if (firstPaintPlayerName.Length < firstIntMaxlength)
            {
                firstIntMaxlength = firstPaintPlayerName.Length;
            }

            if (secondPaintPlayerName.Length < secondIntMaxLength)
            {
                secondIntMaxLength = secondPaintPlayerName.Length;
            }


            // Gallery clients get no ShowResultObject effect: only the winner's name in yellow
            // with the win sound, or the draw text.
            if (FG > SG)
            {
                string isPlayer = "<color=#FFFF00>";
                countdownText.text = isPlayer + firstPaintPlayerName.Substring(0, firstIntMaxlength) + " WIN!</color>";
                textReflection.ReflectionEnabled(true);
                countDownSE.clip = winSE;
                countDownSE.Play();
            }
            else if (FG < SG)
            {
                string isPlayer = "<color=#FFFF00>";
                countdownText.text = isPlayer + secondPaintPlayerName.Substring(0, secondIntMaxLength) + " WIN!</color>";
                textReflection.ReflectionEnabled(true);
                countDownSE.clip = winSE;
                countDownSE.Play();
            }
            else
            {
                countdownText.text = "<color=#00FF00>Draw.</color>";
                countdownText.color = Color.green;
                countDownSE.clip = drawSE;
                countDownSE.Play();
            }
        }
    }
}

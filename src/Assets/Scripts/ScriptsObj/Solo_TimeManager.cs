/*
 * Runs the solo match timeline: a fade, a countdown, the timed painting phase, an animated score
 * comparison, and then either another round or the end buttons. Update polls static
 * VariableScripts flags every frame and moves one phase at a time. PlayerSetPosition starts
 * StartFadeOutAnimation, which sets playerSetPos. With both PlayerSettingEnabled flags, CountDown
 * runs until it sets GameStart, and GameTimeCount then runs until it sets GameFinish. GameFinish
 * animates the sliders and starts RelustTextUpdate, which chains into DelayNextRound. Paint shares
 * come from VariableScripts pixel counts, and the gaze distance arrives from Solo_PlayerStatus
 * through GetTotalDistsance. NextRoundSetting, ResetValue and the Photon callbacks each rewind
 * flags and UI so the timeline can start again.
 */
using System;
using System.Collections;    //コルーチンを使う際に必要
using System.Collections.Generic;    //Listを使う場合に必要
using UnityEngine;    //Unity関連の処理に必須
using UnityEngine.UI;    //UI関連は必須
using TMPro;    //TextMeshPro使用時に必要
using UnityEngine.SceneManagement;   //シーン処理

/// <summary>
/// カウントダウンやゲーム時間、リザルト画面などを管理する
/// </summary>
public class Solo_TimeManager : MonoBehaviour
{
    /// <summary>
    /// The standard N1 format rounds to one decimal place, so 12.34 shows as 12.3.
    /// </summary>
    const string ROUND = "N1"; //小数点以下第一位まで
    const string RESETSCORE = "0.0"; //リセット時
    const string POINTEXPRESSION = "%";    //%
    const int MAXDISPLAYNAME = 10;    //名前の最大表示数
    /// <summary>
    /// With this and needWinNum both 1, one decided round ends the match in DelayNextRound; only a
    /// draw leads to another round.
    /// </summary>
    const int MAXBATTLE = 1;    //最大ラウンド数

    /// <summary>
    /// Local positions of the countdown text: lower for the countdown, higher for the result
    /// message. Every reset moves it back to COUNTDOWNPOS.
    /// </summary>
    Vector3 COUNTDOWNPOS = new Vector3(0f, -30f, 0f);
    Vector3 RESULTPOS = new Vector3(0f, 70f, 0f);
    /// <summary>
    /// Start replaces this with the configured game time. Resets can then show the full time even
    /// after GameTime has been counted down.
    /// </summary>
    private string MAXTIME = "60.0s";   //ゲーム時間の初期表示
    
    [SerializeField] private int stageNum;    //ステージナンバー
    [SerializeField] private TMP_Text countdownText;   //カウントダウン用Text
    [SerializeField] private TMP_Text GameTimeText;    //ゲームの残り時間表示用Text
    [SerializeField] private TMP_Text paintTheAreaText;    //「Paint the Area」を表示するText
    [SerializeField] private TMP_Text colorRatioText_1P;   //1P自陣の塗った色割合
    [SerializeField] private TMP_Text colorRatioText_2P;   //2P自陣の塗った色割合
    [SerializeField] private TMP_Text resultcolorRatioText_1P;   //リザルト時1P自陣の塗った色割合
    [SerializeField] private TMP_Text resultcolorRatioText_2P;   //リザルト時2P自陣の塗った色割合
    [SerializeField] private TMP_Text resultMineText_1P;
    [SerializeField] private TMP_Text resultMineText_2P;
    [SerializeField] private GameObject titleBtn;  //タイトル遷移用のボタン
    [SerializeField] private GameObject exitBtn;
    [SerializeField] private GameObject retryBtn;  //リトライ用のボタン
    [SerializeField] private GameObject resultSliderObject_1P;   //リザルト時のスライドオブジェクト
    [SerializeField] private GameObject resultSliderObject_2P;   //リザルト時のスライドオブジェクト
    [SerializeField] private Canvas optionCanvas;   //オプション用キャンバス
    [SerializeField] private Slider SliderObject_1P;  //スライドオブジェクト
    [SerializeField] private Slider SliderObject_2P;  //スライドオブジェクト
    [SerializeField] private AudioSource countDownSE;   //カウントダウンSE用
    [SerializeField] private AudioSource GaugeChargeSE;   //ゲージチャージSE用
    [SerializeField] private AudioClip countDownSE_Count;   //カウントダウンSE(3,2,1)
    [SerializeField] private AudioClip countDownSE_Finish;   //カウントダウンSE(Start)
    [SerializeField] private AudioClip finishCountDownSE_Count;   //終了カウントダウンSE(3,2,1)
    [SerializeField] private AudioClip finishCountDownSE_Finish;   //終了カウントダウンSE(Finish)
    [SerializeField] private AudioClip winSE;   //勝利SE
    [SerializeField] private AudioClip loseSE;   //敗北SE
    [SerializeField] private AudioClip drawSE;   //引き分けSE
    [SerializeField] private TextReflection textReflection;    //テキスト反射スクリプト
    [SerializeField] private TMP_Text matchingText; //マッチングしていることを伝えるテキスト
    [SerializeField] private Fade fade;    //フェード
    [SerializeField] private SliderManager sliderManager;    //スライダーマネージャー
    [SerializeField] private TMP_Text roundText;    //「Round1」
    [SerializeField] private Image[] winLump_1P_arr;    //チームのゲームの勝利数
    [SerializeField] private ParticleSystem[] winLumpParticle_1P_arr;    //チームのゲームの勝利数
    [SerializeField] private Image[] winLump_2P_arr;    //チームのゲームの勝利数
    [SerializeField] private ParticleSystem[] winLumpParticle_2P_arr;    //チームのゲームの勝利数
    [SerializeField] private TMP_Text roundAllTimeText;    //「Round1」
    [SerializeField] private TMP_Text totalDistanceText;    //視線の総移動距離

    /// <summary>
    /// Counts down from 2 once time reaches zero. Finish! stays for 2 s, and the game is flagged
    /// finished 2 s after that.
    /// </summary>
    private float delayTime;    //リザルト遅延用
    
    /// <summary>
    /// Paint shares in percent, truncated to one decimal by round and recomputed every frame in
    /// Update.
    /// </summary>
    private float Value_1P;    //1P(現状)
    private float Value_2P;    //2P(現状)
    
    /// <summary>
    /// Seconds of result animation. A value of zero also marks the first frame of GameFinish.
    /// </summary>
    private float time; //リザルトのアニメーション時間
    private float fadeTime; //フェード時間
    
    //各種フラグ管理bool
    private bool playerSetPos;
    private bool countDownFinish;   //Startの効果音を鳴らしたか
    private bool finishTextUpdate;  //終了時の文字描画を行われたか
    private bool selectStageNum;  //ステージナンバーを選んだかどうか
    private bool fadeFlag;  //マッチング後フェードイン.Outが終了したか
    private bool matchingTextBool;  //マッチングしているか
    
    /// <summary>
    /// The last number shown by the countdown or the final seconds. Each frame compares against it
    /// so a sound plays only when the number changes.
    /// </summary>
    private string countDownTextFlag;   //直前に表示したカウントの識別用

    private Slider resultSlider_F;
    private Slider resultSlider_S;

    private string playerName_1P;
    private string playerName_2P;
    private List<Solo_PlayerStatus> solo_PlayerStatus_list;
    /// <summary>
    /// Number of decided rounds; draws do not count. DelayNextRound compares it with MAXBATTLE, and
    /// NextRoundSetting copies it to NowRoundNum.
    /// </summary>
    private int battleOfNum;
    private int win1PNumForGarrely;
    private int win2PNumForGarrely;
    private int needWinNum;
    private int totalDistance_int;
    
    [SerializeField] private ResultEffectManager resultEffectManager;   //リザルトエフェクトのスクリプト
    
    /// <summary>
    /// Turns a fraction into a percent truncated to one decimal. For example, 0.12345 becomes
    /// 123.45, then 123, then 12.3. The int cast drops the remainder toward zero instead of
    /// rounding.
    /// </summary>
    private float round(float f)
    {
        return (((int)(f* 1000))/10f);
    }

    void Start()
    {
        solo_PlayerStatus_list = new List<Solo_PlayerStatus>();

        //ゲーム時間のセット
        GameTimeText.text = VariableScripts.GameTime.ToString(ROUND) + "s";

        //各変数の初期化
        playerSetPos = false;
        countDownFinish = false;
        finishTextUpdate = false;
        selectStageNum = false;
        fadeFlag = false;
        matchingTextBool = false;
        fadeTime = 0;
        delayTime = 2f;
        time = 0;
        battleOfNum = 0;
        win1PNumForGarrely = 0;
        win2PNumForGarrely = 0;
        totalDistance_int = 0;
        needWinNum = 1;

        playerName_1P = "- " + VariableScripts.MyName + " -";
        playerName_2P = "- CPU -";

        //後のリザルト時の表示などに使用
        MAXTIME = VariableScripts.GameTime.ToString(ROUND) + "s";
        // Both value fields are still zero here, so both labels show 0.0%.
        colorRatioText_1P.text = Value_1P.ToString(ROUND) + "%";
        colorRatioText_2P.text = Value_2P.ToString(ROUND) + "%";
        countDownTextFlag = "";
        resultSlider_F = resultSliderObject_1P.GetComponent<Slider>();
        resultSlider_S = resultSliderObject_2P.GetComponent<Slider>();
        
        // Players are collected now so GameTimeCount can clear their trails. GameFinish collects
        // them again for the result.
        GetPlayerCube();
    }

    void Update()
    {
        //現在の塗り面積(%)
        Value_1P = round((VariableScripts.Value_1P / VariableScripts.MaxPixel));
        Value_2P = round((VariableScripts.Value_2P / VariableScripts.MaxPixel));
        
        // Solo_PlayerStatus.SetStartPos sets PlayerSetPosition, and CountDown clears it when the
        // first number appears. fadeFlag makes the fade coroutine start only once per round.
        if (VariableScripts.PlayerSetPosition)
        {
            VariableScripts.CountDown_bool = true; //カウントダウン開始
            if(!fadeFlag)
            {
                //フェードインアウトアニメーション
                StartCoroutine("StartFadeOutAnimation");
                fadeFlag = true;
            }
        }
        //プレイヤーの位置セットが完了かつ準備が完了したなら
        if (playerSetPos && VariableScripts.PlayerSettingEnabled_1P && VariableScripts.PlayerSettingEnabled_2P)
        {
            // StartFadeOutAnimation sets playerSetPos at its end. The option canvas it may show is
            // hidden as soon as the countdown runs.
            optionCanvas.enabled = false;
            CountDown();    //カウントダウン実施
        }

        //カウントダウン終了かつゲーム時間開始なら
        if (VariableScripts.GameStart)
        {
            GameTimeCount(); //ゲーム時間のカウント
        }

        //全シーン終了したら
        if (VariableScripts.GameFinish && !finishTextUpdate
            && !VariableScripts.PlayerStatus_1P && !VariableScripts.PlayerStatus_2P)
        {
            // Called every frame until finishTextUpdate becomes true, about 2 s later. It runs
            // only while both PlayerStatus flags are false, which CountDown sets at Start!.
            GameFinish();
        }
    }

    /// <summary>
    /// カウントダウン
    /// </summary>
    void CountDown()
    {
        // Lowers the shared countdown each frame and picks a phase from its value. At 6 or more it
        // shows the intro text and resets the stage. From 5.5 down to 0.5 it shows whole numbers.
        // From 0.5 to -0.5 it shows Start! and opens the game. From -0.3 to -1 it clears the text.
        // At -1 or below it ends the countdown. Values between 5.5 and 6, or between -0.5 and
        // -0.3, match no branch and change nothing that frame.
        VariableScripts.CountDownTime -= Time.deltaTime;  //カウントダウン時間を減らしていく
        if (VariableScripts.CountDownTime >= 6)   //VariableScripts.DecrementTimeを秒表記で表示させる 
        {
            VariableScripts.ResetStage = true;   //ステージをリセット
            VariableScripts.Retry_1P = false;
            VariableScripts.Retry_2P = false;
            paintTheAreaText.text = "Paint the Area!"; //カウントダウン前にテキストを表示
            // NowRoundNum values 0, 1 and 2 map to three labels; any other value keeps the
            // previous label.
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
        else if (VariableScripts.CountDownTime > 0.5 && VariableScripts.CountDownTime <= 5.5)   //なぜか0を表示するときだけ「5.5までやった
        {
            // N0 rounds to the nearest whole number, so 4.6 shows 5 and 0.6 shows 1. The text
            // therefore changes near each half second.
            countdownText.text = VariableScripts.CountDownTime.ToString("N0");    //整数で表記
            // Each new number plays the count sound once, wipes the stage again and blocks
            // scratching.
            if (countDownTextFlag != countdownText.text)
            {
                countDownSE.Play(); //カウントダウンSE再生
                VariableScripts.ResetStage = true;   //ステージをリセット(相手が開始前に描いた座標を削除)
                VariableScripts.ScratchFlag = false;   //カウントダウン中はスクラッチしない
                VariableScripts.PlayerSetPosition = false;    //プレイヤーの位置セット状態
                countDownTextFlag = countdownText.text;
                
                // When 1 appears, scratching is allowed again and the intro labels are cleared,
                // about a second before Start!.
                if (countDownTextFlag == "1")
                {
                    VariableScripts.ScratchFlag = true;   //一つ前のifで1を描画していることからスクラッチ可能判定+1
                    paintTheAreaText.text = "";
                    roundText.text = "";
                }
            }
        }
        else if (VariableScripts.CountDownTime > -0.5 && VariableScripts.CountDownTime <= 0.5)    //Startを表示
        {
            countdownText.text = "Start!";
            // The flag is set to "3". GameTimeCount compares this value against its own truncated
            // seconds.
            countDownTextFlag = "3";
            // This branch runs for about a second of frames, so countDownFinish keeps the Start
            // sound to one play.
            if (!countDownFinish)
            {
                countDownSE.clip = countDownSE_Finish;
                countDownSE.Play(); //カウントダウンSE再生
                countDownFinish = true;
            }

            VariableScripts.PlayerStatus_1P = false;
            VariableScripts.PlayerStatus_2P = false;
            // GameStart makes Update call GameTimeCount and makes Solo_PlayerStatus start sampling
            // the gaze.
            VariableScripts.GameStart = true;
            VariableScripts.CountDown_bool = false;
        }
        else if (VariableScripts.CountDownTime <= -0.3 && VariableScripts.CountDownTime >= -1)   //非表示
        {
            countdownText.text = "";
        }
        else if (VariableScripts.CountDownTime <= -1) {
            // Clearing these flags stops Update from calling CountDown until the next round sets
            // them again.
            playerSetPos = false;
            VariableScripts.PlayerSettingEnabled_1P = false;
            VariableScripts.PlayerSettingEnabled_2P = false;
        }
    }

    /// <summary>
    /// ゲーム時間カウント
    /// </summary>
    void GameTimeCount()
    {
        // Runs every frame while GameStart is set. It refreshes the shares, lowers GameTime, plays
        // the final-seconds sounds, and after zero handles Finish! and the delayed end.
        colorRatioText_1P.text = Value_1P.ToString(ROUND) + "%";
        colorRatioText_2P.text = Value_2P.ToString(ROUND) + "%";
        VariableScripts.GameTime -= Time.deltaTime;  //ゲーム時間を減らしていく
        if (VariableScripts.GameTime >= 0)    //ゲーム時間を描画
        {
            GameTimeText.text = VariableScripts.GameTime.ToString(ROUND) + "s";
            if (VariableScripts.GameTime <= 3)
            {
                // Below 3 s a sound plays whenever the truncated second changes; 2.99 gives "2",
                // 1.99 gives "1" and 0.99 gives "0".
                if (countDownTextFlag != ((int)VariableScripts.GameTime).ToString())
                {
                    countDownSE.clip = finishCountDownSE_Count;
                    countDownTextFlag = ((int)VariableScripts.GameTime).ToString(); //"3", "2", "1"が入っている
                    countDownSE.Play(); //カウントダウンSE再生
                }
            }
        }
        if (VariableScripts.GameTime <= 0)    //ゲーム時間が0になったら
        {
            // ScratchFlag is cleared at the end of this block, so the Finish sound and each
            // player's GameEnd happen only in the first frame at zero.
            if (VariableScripts.ScratchFlag)    //MainCameraのスクリプトに回すフラグが1のフレームのみ
            {
                countDownSE.clip = finishCountDownSE_Finish;
                countDownSE.Play(); //カウントダウンSE再生
                foreach (Solo_PlayerStatus status in solo_PlayerStatus_list)
                {
                    status.GameEnd();
                }
            }

            countdownText.text = "Finish!";
            GameTimeText.text = "0.0s";
            // delayTime goes from 2 to 0 while Finish! shows. At -2, 4 s after zero, GameFinish is
            // raised and GameStart is dropped, which stops this method.
            delayTime -= Time.deltaTime;
            VariableScripts.ScratchFlag = false;
            if (delayTime <= 0)
            {
                countdownText.text = "";
                if (delayTime <= -2)
                {
                    VariableScripts.GameFinish = true;  //ゲーム終了
                    VariableScripts.GameStart = false;
                }
            }
        }
    }

    /// <summary>
    /// ゲーム終了時
    /// </summary>
    void GameFinish()
    {
        // Runs every frame while Update's finish condition holds, until finishTextUpdate is set.
        // It rebuilds the scores from the pixel counts each time.
        VariableScripts.StandByOK_bool_1P = false;
        VariableScripts.StandByOK_bool_2P = false;

        float playerScore = round((VariableScripts.Value_1P / VariableScripts.MaxPixel));
        float cpuScore = round((VariableScripts.Value_2P / VariableScripts.MaxPixel));

        VariableScripts.MaxPlayerCompleted = false;

        resultSliderObject_1P.SetActive(true);    //リザルト時のスライドオブジェクトアクティブ
        resultSliderObject_2P.SetActive(true);    //リザルト時のスライドオブジェクトアクティブ
        
        // Both sliders use the sum of the scores as their maximum, so both bars share one scale.
        // For example, 30.0 and 10.0 give a maximum of 40, and the first bar fills three quarters.
        // If both scores are 0, the maximum is 0.
        float max = (playerScore + cpuScore);
        //面積割合の最大値を格納
        resultSlider_F.maxValue = max;   //リザルト画面用
        resultSlider_S.maxValue = max;   //リザルト画面用

        //リザルト表示処理
        countdownText.text = "";
        // time is zero only in the first result frame, so the gauge sound, player lookup and name
        // labels happen once. Names longer than MAXDISPLAYNAME keep only their first 10
        // characters; shorter names are kept whole.
        if (time == 0)
        {
            GaugeChargeSE.Play();
            GetPlayerCube();
            string playerName = VariableScripts.MyName;
            string cpuName = "CPU";
            
            int playerNameLength = MAXDISPLAYNAME;
            int cpuNameLength = MAXDISPLAYNAME;
            if(playerName.Length < MAXDISPLAYNAME )playerNameLength = playerName.Length;
            if(cpuName.Length < MAXDISPLAYNAME )cpuNameLength = cpuName.Length;

            resultMineText_1P.text = "- " + playerName.Substring(0, playerNameLength) + " -";
            resultMineText_2P.text = "- " + cpuName.Substring(0, cpuNameLength) + " -";
        }

        if (!finishTextUpdate)
        {
            time += Time.deltaTime;
            // anim_time reaches 1 after 2 s and scales both bars and percentages up from 0 in a
            // straight line. At 1 s, a 30.0 score shows as 15.0%.
            float anim_time = this.time / 2;
            resultSlider_F.value = playerScore * anim_time; //割合に応じて増えていく
            resultSlider_S.value = cpuScore * anim_time; //割合に応じて増えていく
            resultcolorRatioText_1P.text = (playerScore * anim_time).ToString(ROUND) + "%";
            resultcolorRatioText_2P.text = (cpuScore * anim_time).ToString(ROUND) + "%";
            if (anim_time >= 1)     //2秒たったら
            {
                //余り値を表示しないように直します
                resultSlider_F.value = playerScore;   //割合を格納
                resultSlider_S.value = cpuScore;   //割合を格納
                resultcolorRatioText_1P.text = playerScore.ToString(ROUND) + "%";
                resultcolorRatioText_2P.text = cpuScore.ToString(ROUND) + "%";
                // finishTextUpdate stops Update from calling GameFinish again, so this coroutine
                // starts once.
                StartCoroutine("RelustTextUpdate");  //リザルト一番目の文を描画
                finishTextUpdate = true;    //リザルトのTextUpdateが完了
            }
        }
    }

    /// <summary>
    /// 値(時間)のリセット再び始めから行えるように
    /// </summary>
    public void ResetValue()
    {
        // Rewinds the match to round one: flags, labels, result objects, win counts and round
        // number. MAXTIME restores the first time label. Unlike NextRoundSetting, it does not
        // reset the players or call NextRound.
        playerSetPos = false;
        countDownFinish = false;
        finishTextUpdate = false;
        selectStageNum = false;
        fadeFlag = false;
        fadeTime = 0;
        GameTimeText.text = MAXTIME;
        countdownText.text = "";

        totalDistanceText.text = "";

        battleOfNum = 0;
        delayTime = 2f;
        time = 0;
        countdownText.color = Color.yellow;
        colorRatioText_1P.text = "0.0%";
        colorRatioText_2P.text = "0.0%";
        countDownSE.clip = countDownSE_Count;
        resultSliderObject_1P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
        resultSliderObject_2P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
        resultcolorRatioText_1P.text = "";
        resultcolorRatioText_2P.text = "";
        resultMineText_1P.text = "";
        resultMineText_2P.text = "";
        textReflection.ReflectionEnabled(false);
        resultEffectManager.CloseResultObject();
        countdownText.rectTransform.localPosition = COUNTDOWNPOS;
        VariableScripts.WinNum_1P_int = 0;
        VariableScripts.WinNum_2P_int = 0;
        VariableScripts.NowRoundNum = 0;
        VariableScripts.CountDown_bool = false;
        roundAllTimeText.text = "Round 1";
    }

    /// <summary>
    /// プレイヤーのオブジェクトを取得する関数
    /// </summary>
    public void GetPlayerCube()
    {
        // Rebuilds the list from every active Solo_PlayerStatus found, so repeated calls do not
        // add duplicates.
        solo_PlayerStatus_list = new List<Solo_PlayerStatus>();
        Scene scene = new Scene();
        scene = SceneManager.GetSceneByBuildIndex(SceneManager.GetActiveScene().buildIndex);
        GameObject[] gameObjects = scene.GetRootGameObjects();
        foreach (Solo_PlayerStatus status in FindObjectsOfType(typeof(Solo_PlayerStatus)))
        {
            solo_PlayerStatus_list.Add(status);
        }
    }

    //ゲームが終了した時に視線のトータル移動距離を受け取る
    public void GetTotalDistsance(int distance)
    {
        // Only stored here; RelustTextUpdate prints it with the result.
        totalDistance_int = distance;
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        // Photon calls this when a player joins. Only a joiner whose nickname equals
        // PLAYER_ATTRIBUTE_PLAYER triggers it, and it clears the result screen and end buttons.
        // Round and win counts are left as they are.
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)    //相手が入ってきたなら
        {
            GameTimeText.text = VariableScripts.GameTime.ToString(ROUND) + "s";
            countdownText.text = "";
            
            delayTime = 2f;
            time = 0;
            countdownText.color = Color.yellow;
            finishTextUpdate = false;
            titleBtn.SetActive(false);    //退室(後のシーン遷移用)用のボタンを非アクティブ
            retryBtn.SetActive(false);    //退室(後のシーン遷移用)用のボタンを非アクティブ
            exitBtn.SetActive(false);    //退室(後のシーン遷移用)用のボタンを非アクティブ
            resultSliderObject_1P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
            resultSliderObject_2P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
            resultcolorRatioText_1P.text = "";
            resultcolorRatioText_2P.text = "";
            resultMineText_1P.text = "";
            resultMineText_2P.text = "";
            textReflection.ReflectionEnabled(false);
            resultEffectManager.CloseResultObject();
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // A matching leaver returns flags, the round counter, the stage choice and every label to
        // the pre-match state. Win counts are kept.
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)   //相手が抜けたら
        {
            playerSetPos = false;
            countDownFinish = false;
            finishTextUpdate = false;
            optionCanvas.enabled = false;
            selectStageNum = false;
            matchingTextBool = false;
            fadeFlag = false;
            fadeTime = 0;
            countdownText.text = "";
            matchingText.text = "";
            totalDistanceText.text = "";
            battleOfNum = 0;
            delayTime = 2f;
            time = 0;
            titleBtn.SetActive(false);    //退室(後のシーン遷移用)用のボタンを非アクティブ
            retryBtn.SetActive(false);    //退室(後のシーン遷移用)用のボタンを非アクティブ
            exitBtn.SetActive(false);    //退室(後のシーン遷移用)用のボタンを非アクティブ
            resultSliderObject_1P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
            resultSliderObject_2P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
            resultcolorRatioText_1P.text = "";
            resultcolorRatioText_2P.text = "";
            resultMineText_1P.text = "";
            resultMineText_2P.text = "";
            GameTimeText.text = VariableScripts.GameTime.ToString(ROUND) + "s";
            colorRatioText_1P.text = "0.0%";
            colorRatioText_2P.text = "0.0%";
            countDownSE.clip = countDownSE_Count;
            paintTheAreaText.text = "";
            roundText.text = "";
            roundAllTimeText.text = "Round 1";
            countdownText.rectTransform.localPosition = COUNTDOWNPOS;
            textReflection.ReflectionEnabled(false);
            resultEffectManager.CloseResultObject();
        }
    }

    /// <summary>
    /// 強制的に次のラウンドへ行くとき用の関数
    /// </summary>
    private void NextRoundSetting()
    {
        // Shows the right label in CountDown by copying the decided-round count to NowRoundNum. It
        // rewinds flags so the fade and countdown can run again, then resets each player so they
        // are placed afresh.
        VariableScripts.NowRoundNum = battleOfNum;
        VariableScripts.ScratchFlag = true;   //スクラッチ可能にする
        fadeFlag = false;
        playerSetPos = false;
        countDownFinish = false;
        finishTextUpdate = false;
        selectStageNum = false;
        fadeTime = 0;
        countdownText.text = "";
        matchingText.text = "";
        countdownText.color = Color.yellow;
        delayTime = 2f;
        time = 0;
        resultSliderObject_1P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
        resultSliderObject_2P.SetActive(false);    //リザルト時のスライドオブジェクトのアクティブを外す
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
        // NextRound is called on the VariableScripts component on this same object, so that
        // component must be present.
        GetComponent<VariableScripts>().NextRound();   //オフラインなのでRPCを使わずに共有の状態を次ラウンドへ

        foreach (Solo_PlayerStatus status in solo_PlayerStatus_list)
            {
                status.ResetValue();
            }
    }

    /// <summary>
    /// マッチング後のフェードイン.Out用
    /// </summary>
    /// <returns>Null</returns>
    private IEnumerator StartFadeOutAnimation() //Coroutine(中断できる関数)です
    {
        if(!matchingTextBool)
        {
            matchingTextBool = true;
        }

        //　待つ
        yield return new WaitForSeconds(1.0f);
        // After 1 s a 1 s fade-in starts. 1 s later playerSetPos allows the countdown, and a 1 s
        // fade-out follows.
        fade.FadeIn(1.0f); //１秒かけてフェードイン
        //　待つ
        yield return new WaitForSeconds(1.0f);
        matchingText.text = "";
        // The option canvas appears only while no round has been decided, which includes rounds
        // replayed after a draw.
        if (battleOfNum == 0) optionCanvas.enabled = true;
        playerSetPos = true;
        if(!selectStageNum)
        {
            // Random.Range with int bounds excludes the upper bound, so the result is 0 to
            // stageNum - 1. selectStageNum keeps this choice until a reset.
            VariableScripts.StageNum = UnityEngine.Random.Range(0, stageNum);
            selectStageNum = true;
        }

        fade.gameObject.SetActive(false);
        fade.gameObject.SetActive(true);
        fade.FadeOut(1.0f);    //１秒かけてフェードアウト

        //　待つ
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// リザルトテキストの描画用
    /// </summary>
    /// <returns>Null</returns>
    IEnumerator RelustTextUpdate()
    {
        float playerScore = round((VariableScripts.Value_1P / VariableScripts.MaxPixel));
        float cpuScore = round((VariableScripts.Value_2P / VariableScripts.MaxPixel));

        int me = VariableScripts.WinNum_1P_int;
        int oppo = VariableScripts.WinNum_2P_int;

        // A draw does not advance either counter, so the round label repeats and DelayNextRound
        // plays the round again.
        if (playerScore != cpuScore)
        {
            VariableScripts.NowRoundNum++;
            battleOfNum++;
        }
        countdownText.text = "";
        yield return new WaitForSeconds(1.0f);

        // The result message moves up to RESULTPOS; every reset moves it back.
        countdownText.rectTransform.localPosition = RESULTPOS;
        if (playerScore > cpuScore)
        {
            // Only a win or a loss adds to a win count. DelayNextRound compares the win counts
            // with needWinNum.
            countdownText.text = "YOU WIN!";
            textReflection.ReflectionEnabled(true);
            resultEffectManager.ShowResultObject("win");
            countDownSE.clip = winSE;
            countDownSE.Play();
            VariableScripts.WinNum_1P_int++;
        }
        else if ( playerScore < cpuScore)
        {
            countdownText.text = "<color=#00a1e9>YOU LOSE...</color>";
            countdownText.color = Color.cyan;
            countDownSE.clip = loseSE;
            resultEffectManager.ShowResultObject("lose");
            VariableScripts.WinNum_2P_int++;
            countDownSE.Play();
        }
        else
        {
            countdownText.text = "<color=#00FF00>Draw.</color>";
            countdownText.color = Color.green;
            countDownSE.clip = drawSE;
            resultEffectManager.ShowResultObject("draw");
            countDownSE.Play();
        }
        
        // totalDistance_int is the truncated pixel path length that 1P sent through
        // GetTotalDistsance when GameFinish was raised.
        totalDistanceText.text = "Gaze Distance\n" + totalDistance_int.ToString() + "[px]";

        StartCoroutine(DelayNextRound());
    }

    IEnumerator DelayNextRound()
    {
        yield return new WaitForSeconds(2f);

        // Another round runs only while fewer than MAXBATTLE rounds are decided and neither side
        // has reached needWinNum wins. Otherwise the title, retry and exit buttons appear.
        if (battleOfNum < MAXBATTLE && //最大ラウンド数までやっていないなら
            VariableScripts.WinNum_1P_int != needWinNum && VariableScripts.WinNum_2P_int != needWinNum) //どちらも必要勝利数未満なら
        {
            NextRoundSetting(); //次ラウンドへ
        }
        else   //大会終了なら
        {
            titleBtn.SetActive(true);    //退室(後のシーン遷移用)用のボタンをアクティブ
            retryBtn.SetActive(true);    //退室(後のシーン遷移用)用のボタンをアクティブ
            exitBtn.SetActive(true);    //退室(後のシーン遷移用)用のボタンをアクティブ
        }
    }
}

/*
 * Drives one player piece in solo play. It places the piece at a start point chosen by scene,
 * colours its material and trail from the shared player colours, records the mouse position every
 * frame while the game runs, and at game end adds up that path as a gaze distance for the time
 * manager. It coordinates through static flags on VariableScripts. LateUpdate waits for
 * MaxPlayerCompleted and both StandByOK flags, then raises PlayerSetPosition, and it reads
 * GameStart and GameFinish, which Solo_TimeManager sets. Solo_TimeManager calls GameEnd when time
 * runs out and ResetValue between rounds, so placement and the distance calculation can run again.
 */
using System.Collections.Generic;    //Listを使う場合に必要
using UnityEngine;
using UnityEngine.UI;    //UI関連は必須
using UnityEngine.SceneManagement;   //シーン処理

/// <summary>
/// プレイヤーのステータスやゲーム終了時のアニメーションなどを管理
/// </summary>
public class Solo_PlayerStatus : Photon.MonoBehaviour
{    
    private const float MULTI = 3;     //拡大する倍率
    /// <summary>
    /// Every trail colour set in this class is white at this alpha, so the strokes stay faint.
    /// </summary>
    private const float ALFA = 0.1f;   //ゲーム開始時の描ききる前のアルファ値(トレイルレンダラーのα)
    
    public int PlayerID;    //プレイヤーのID(1P or 2P)
    public bool ImPlayer;   //自分のプレイヤーか

    [SerializeField] private Image brushColorImage;    //使用している筆の画像
    [SerializeField] private Canvas thisCanvas;    //キャンバス
    [SerializeField] private CapsuleCollider thisCollider; //コライダー
    /// <summary>
    /// One x and one y sample are added per frame while GameStart is set, so index i in both lists
    /// belongs to the same frame.
    /// </summary>
    private List<float> gazePosX_list;   //プレイヤーの視線位置格納用(int)
    private List<float> gazePosY_list;  //プレイヤーの視線位置格納用(int)
    /// <summary>
    /// This scale and the collider radius below replace the canvas look when
    /// OptionManager.PlayerImageSelect is 1.
    /// </summary>
    private Vector3 BIG_SCALE = new Vector3(1, 0.5f, 1);
    private float radiusScale = 0.35f;
    
    private VariableScripts variableScripts;    //変数スクリプト
    private int sceneNum;       //シーンナンバー
    /// <summary>
    /// Grows only inside SetStartPos and measures how long the piece has been held at its start
    /// point. ResetValue sets it back to zero.
    /// </summary>
    private float time;         //シーン開始時からの時間

    //初期位置
    private Vector3 startPos_F;
    private Vector3 startPos_S;
    private Vector3 endPos_F;
    private Vector3 endPos_S;

    //トレイルの開始色&終了色
    private Color trailRendererStartColor_F;
    private Color trailRendererEndColor_F;
    private Color trailRendererStartColor_S;
    private Color trailRendererEndColor_S;
    
    private Color thisColor;    //半透明部分の色

    private Solo_PlayerOperation playerOperation;      //プレイヤー操作用スクリプト
    TrailRenderer trailRenderer;    //トレイルレンダラー
    Material m_Material;        //素材
    Rigidbody rb;       //リジッドボディ
    
    private bool setPos;    //プレイヤー位置がセットされたか
    
    //Debug用
    int debug_PlayerID_int; //プレイヤーID
    private int objNum; //オブジェクト(シーン上の全てのObj)の数

    private Solo_TimeManager solo_TimeManager;  //ソロプレイの時間スクリプト

    /// <summary>
    /// Makes CalcGazeDistance run once per game end. ResetValue clears it for the next round.
    /// </summary>
    private bool calcGazeDistance_bool;
    
    void Awake()
    {
        //プレイヤーを向かい合わせ
        transform.eulerAngles = new Vector3(180, 0, 180);

        // This sets the second stand-by flag at load. LateUpdate checks that flag before it places
        // the piece.
        VariableScripts.StandByOK_bool_2P = true;
        switch (OptionManager.PlayerImageSelect)
        {
            case 1:
                thisCanvas.enabled = false;
                transform.localScale = BIG_SCALE;
                thisCollider.radius = radiusScale;
                break;
        }
    }

    void Start()
    {
        foreach(GameObject item in FindObjectsOfType(typeof(GameObject)))
        {
            objNum++;
        }

        //変数の初期化
        time = 0;
        sceneNum = SceneManager.GetActiveScene().buildIndex;    //シーンナンバーを取得
        
        setPos = false;

        calcGazeDistance_bool = false;

        gazePosX_list = new List<float>();
        gazePosY_list = new List<float>();

        // Scenes other than 1 to 4 leave the start positions at zero. Only scene 2 sets end
        // positions for EndPosMove, and only scene 4 looks up the time manager that
        // CalcGazeDistance needs.
        switch (sceneNum)     //各シーンによって初期位置が変わる
        {
            case 1:     //鏡面のシーンの場合
                startPos_F = new Vector3(6f, 0.25f, 0.489f);
                startPos_S = new Vector3(-6f, 0.25f, 0.489f);
                break;
            case 2:     //カロム場の場合
                startPos_F = new Vector3(7.5f, 0.25f, -1.9f);
                startPos_S = new Vector3(7.5f, 0.25f, 2.6f);
                endPos_F = new Vector3(-7.5f, 0.25f, -1.9f);
                endPos_S = new Vector3(-7.5f, 0.25f, 2.6f);
                break;
            case 3:     //カーリングの場合
                startPos_F = new Vector3(6f, 0.25f, 0.489f);
                startPos_S = new Vector3(-6f, 0.25f, 0.489f);
                break; 
            case 4:     //ソロプレイの場合
                startPos_F = new Vector3(6f, 0.25f, 0.489f);
                startPos_S = new Vector3(-6f, 0.25f, 0.489f);
                solo_TimeManager = GameObject.Find("ScriptsObject").GetComponent<Solo_TimeManager>();
                break; 
        }
        
        //トレイルの開始色&終了色
        trailRendererStartColor_F = new Color(1f, 1f, 1f, ALFA);
        trailRendererStartColor_S = new Color(1f, 1f, 1f, ALFA);
        trailRendererEndColor_F = new Color(1f, 1f, 1f, ALFA);
        trailRendererEndColor_S = new Color(1f, 1f, 1f, ALFA);
        
        playerOperation = GetComponent<Solo_PlayerOperation>();    //プレイヤー操作スクリプト取得
        trailRenderer = GetComponent<TrailRenderer>();     //トレイルレンダラー取得
        // Index 1 of the child Stone's materials is the translucent part that ColorChange colours,
        // so that renderer needs at least two materials.
        m_Material = transform.Find("Stone").GetComponent<Renderer>().materials[1];//素材取得
        thisColor = Color.black;    //初期色は黒
        debug_PlayerID_int = PlayerID;  //情報更新用

        variableScripts = GameObject.Find("ScriptsObject").GetComponent<VariableScripts>();
        // Black stays if PlayerID is neither 1 nor 2, or if the shared colour is black. LateUpdate
        // treats black as not yet coloured and reads the colour again.
        switch (PlayerID)
        {  
            case 1:
                thisColor = new Color(VariableScripts.PlayerColor_1P_R, 
                                      VariableScripts.PlayerColor_1P_G,
                                      VariableScripts.PlayerColor_1P_B);
                break;  
            case 2:
                thisColor = new Color(VariableScripts.PlayerColor_2P_R, 
                                      VariableScripts.PlayerColor_2P_G,
                                      VariableScripts.PlayerColor_2P_B);
                break;
        }

        ColorChange();      //素材&トレイルレンダラーに色を代入
        rb = GetComponent<Rigidbody>();     //リジッドボディ
    }

    void LateUpdate()
    {
        if (debug_PlayerID_int != PlayerID)
        {
            debug_PlayerID_int = PlayerID;
        }
            
        //ゲーム時間開始かつプレイヤー位置が未セットならば
        if (VariableScripts.MaxPlayerCompleted && VariableScripts.StandByOK_bool_1P &&　VariableScripts.StandByOK_bool_2P 
            && !setPos && !VariableScripts.GameStart)
            SetStartPos();  //初期位置をセット
        
        // Sampling starts in the frame the countdown sets GameStart. It continues through the
        // Finish! phase until GameTimeCount clears the flag, about 4 s after time reaches zero.
        if (VariableScripts.GameStart)
        {
            GetGazePos();
        }

        //ゲーム終了時(1Pの場合のみ)
        if (VariableScripts.GameFinish && !calcGazeDistance_bool && PlayerID == 1)
        {
            // Only 1P computes the distance, once per round. The value reaches the time manager
            // before the result text, which prints it at least 3 s after GameFinish is raised.
            CalcGazeDistance();
            calcGazeDistance_bool = true;
        }

        //どちらの光の塊も消すとtrailRendererのColor変更
        if (thisColor == Color.black)
        {
            // This block runs again every frame for as long as the colour re-read here is still
            // black.
            switch (PlayerID)
            {  
                case 1:
                    thisColor = new Color(VariableScripts.PlayerColor_1P_R, 
                                          VariableScripts.PlayerColor_1P_G,
                                          VariableScripts.PlayerColor_1P_B);
                    break;  
                case 2:
                    thisColor = new Color(VariableScripts.PlayerColor_2P_R, 
                                          VariableScripts.PlayerColor_2P_G,
                                          VariableScripts.PlayerColor_2P_B);
                    break;
            }
    
            trailRendererStartColor_F = new Color(1f, 1f, 1f, ALFA);
            trailRendererStartColor_S = new Color(1f, 1f, 1f, ALFA);
            trailRendererEndColor_F = new Color(1f, 1f, 1f, ALFA);
            trailRendererEndColor_S = new Color(1f, 1f, 1f, ALFA); 
            ColorChange();
        }
    }

    /// <summary>
    /// プレイヤー位置をセット
    /// </summary>
    void SetStartPos()
    {
        // Called every LateUpdate frame while its conditions hold. The piece stays pinned at its
        // start point, kinematic and with an empty trail, until 0.5 s of such frames add up. At 60
        // fps that is about 30 frames; after that physics resumes and setPos stops further calls.
        switch (PlayerID)
        {
            case 1:     //プレイヤーが1Pならば
                transform.position = startPos_F;
                break;  
            case 2:     //プレイヤーが2Pならば
                // iTween.Stop with no arguments halts running iTween animations, so none of them
                // moves the piece after it is placed.
                iTween.Stop();      //追従アニメーションを一旦停止(位置戻し)
                transform.position = startPos_S;
                break;
        }
        rb.isKinematic = true;  //アニメーションを一旦停止
        trailRenderer.Clear();  //トレイルレンダラーのラインをクリア
        
        // Solo_TimeManager.Update reacts to this flag by starting the fade sequence and the
        // countdown.
        VariableScripts.PlayerSetPosition = true;   //プレイヤー1p,2pの位置がセットされた
        time += Time.deltaTime; //時間を加算
        if (time >= 0.5f)   //0.5秒たったら
        {
            rb.isKinematic = false; //ボール再開
            setPos = true;  //位置セット完了
        }
    }

    /// <summary>
    /// 素材とトレイルレンダラーの色変更
    /// </summary>
    void ColorChange()
    {
        // For a PlayerID other than 1 or 2 neither case runs, but the material colour is still
        // copied to the operation script below.
        switch (PlayerID)
        {
            case 1:     //プレイヤーが1Pならば
                m_Material.color = thisColor;   //半透明のみを変更
                trailRenderer.startColor = trailRendererStartColor_F;
                trailRenderer.endColor = trailRendererEndColor_F;
                break;  
            case 2:     //プレイヤーが2Pならば
                m_Material.color = thisColor;   //半透明のみを変更
                trailRenderer.startColor = trailRendererStartColor_S;
                trailRenderer.endColor = trailRendererEndColor_S;
                break;
        }
        // Solo_PlayerOperation.m_Color is kept equal to the material colour after every change.
        playerOperation.m_Color = m_Material.color;
    }

    void GetGazePos()
    {
        gazePosX_list.Add(Input.mousePosition.x);
        gazePosY_list.Add(Input.mousePosition.y);
    }

    void CalcGazeDistance()
    {
        float distance = 0;

        // Adds the straight-line pixel steps between consecutive samples. For example, samples
        // (0,0), (3,4), (3,10) give 5 + 6 = 11. With zero or one sample the loop does not run and
        // the distance is 0.
        for (int i = 0; i < gazePosX_list.Count-1; i++)
        {
            distance += Mathf.Sqrt(Mathf.Pow(gazePosX_list[i+1] - gazePosX_list[i], 2) +  Mathf.Pow(gazePosY_list[i+1] - gazePosY_list[i], 2));
        }

        switch (sceneNum)     //ソロプレイの場合のみ距離を渡す
        {
            case 1:     //鏡面のシーンの場合
                break;
            case 2:     //カロム場の場合
                break;
            case 3:     //カーリングの場合
                break; 
            case 4:     //ソロプレイの場合
                // The float total is truncated, so 11.9 is passed as 11.
                solo_TimeManager.GetTotalDistsance((int)distance);
                break; 
        }
    }

    /// <summary>
    /// 値のリセット
    /// </summary>
    public void ResetValue()
    {
        // Clearing setPos and time lets LateUpdate place the piece again for 0.5 s. New lists
        // start a fresh gaze path for the next round.
        setPos = false;
        calcGazeDistance_bool = false;
        gazePosX_list = new List<float>();
        gazePosY_list = new List<float>();
        time = 0;
    }
    
    /// <summary>
    /// プレイヤー移動用のオブジェクト位置へ移動する
    /// </summary>
    public void EndPosMove()
    {
        // The goal flag is raised only when the piece was not already at its end position. Outside
        // scene 2 both end positions are zero vectors.
        switch (PlayerID)
        {
            case 1:     //プレイヤーが1Pならば
                if (transform.position != endPos_F) //1Pエンド位置ではない
                {
                    transform.position = endPos_F;
                    VariableScripts.PlayerGoal_1P = true;
                }
                break;  
            case 2:     //プレイヤーが2Pならば
                if (transform.position != endPos_S) //2Pエンド位置ではない
                {
                    transform.position = endPos_S;
                    VariableScripts.PlayerGoal_2P = true;
                }
                break;
        }
    }
    
    /// <summary>
    /// タイマーが終了したらトレイルレンダラーを消す
    /// </summary>
    public void GameEnd()
    {
        // Solo_TimeManager calls this for each player in the first frame time reaches zero, which
        // removes the drawn trail.
        trailRenderer.Clear();
    }

    /// <summary>
    /// シーンの読み込みが完了した時
    /// </summary>
    public void SceneLoaded()
    {
    }
}

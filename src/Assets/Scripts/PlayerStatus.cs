/*
 * Drives one networked player piece. Awake and ScratchColorChange switch it between a normal and
 * an enlarged shape by setting scale, collider radius and canvas together. Start picks start and
 * end positions and a timer component from the active scene's build index, then colors the stone
 * material and the trail by Photon player ID. Each LateUpdate polls static flags on
 * VariableScripts: once both players are ready it snaps the piece to its start, while the game
 * runs it records the mouse position, and when the game finishes it totals that path once for the
 * scene's timer. ResetValue clears the per-round state so this sequence can repeat on retry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatus : Photon.MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image brushColorImage;
    //---- Debug?Var ----
    [SerializeField]
    private PhotonView m_photonView;
    //---- ScaleChange?Var ----
    private Vector3 BIG_SCALE = new Vector3(1f, 0.5f, 1f);
    private float radiusScale = 0.35f;
    //---- ScaleChange?Var ----
    private Vector3 Normal_SCALE = new Vector3(0.5f, 0.5f, 0.5f);
    private float Normal_radiusScale = 0.71f;
    //---- for small image ----
    [SerializeField]
    private Canvas thisCanvas;
    [SerializeField]
    private CapsuleCollider thisCollider;

    /// <summary>
    /// Screen-space mouse positions sampled once per LateUpdate while GameStart is set; both lists
    /// grow in step, so index i in each belongs to the same sample.
    /// </summary>
    private List<float> gazePosX_list;
    private List<float> gazePosY_list;

    private VariableScripts variableScripts;
    private int sceneNum;//1:Normal 2:Time 3:RePaint
    /// <summary>
    /// Accumulates Time.deltaTime across calls to SetStartPos; the piece stays kinematic until the
    /// total reaches 0.5 seconds.
    /// </summary>
    private float time;//for delay

    //---- survey_vals -> MathfMax ----
    private const float MULTI = 3;
    /// <summary>
    /// Alpha shared by all four trail colors, so the trail is white at 0.1 opacity at both ends.
    /// </summary>
    private const float ALFA = 0.1f;

    /// <summary>
    /// The _F positions are used for player ID 1 and the _S positions for player ID 2, both here
    /// and in EndPosMove.
    /// </summary>
    private Vector3 startPos_F;
    private Vector3 startPos_S;
    /// <summary>
    /// Assigned only when sceneNum is 2.
    /// </summary>
    private Vector3 endPos_F;
    private Vector3 endPos_S;

    private Color trailRendererStartColor_F;
    private Color trailRendererEndColor_F;
    private Color trailRendererStartColor_S;
    private Color trailRendererEndColor_S;
    private Color thisColor;

    private PhotonView variableScripts_PhotonView;
    private PlayerOperation playerOperation;
    private TrailRenderer trailRenderer;
    private Material m_Material;
    private Rigidbody rb;

    /// <summary>
    /// Becomes true once SetStartPos has held the piece for 0.5 seconds, which stops LateUpdate
    /// calling it again; ResetValue and a player disconnect clear it.
    /// </summary>
    private bool setPos;
    private bool isMasterClient;

    /// <summary>
    /// Last seen Photon player ID, compared each LateUpdate to detect a new ID arriving through
    /// OnPhotonSerializeView.
    /// </summary>
    private int debug_PlayerID_int;
    private int objNum;
    /// <summary>
    /// Keeps CalcGazeDistance to one run per finish; it is cleared on every frame while GameStart
    /// is set.
    /// </summary>
    private bool calcGazeDistance_bool;

    private TimeManager timeManager;
    private TimeManager_NotPaintTheAreaMode timeManager_NotPaintTheAreaMode;


    void Awake()
    {
        this.transform.eulerAngles = new Vector3(180f, 0, 180f);

        //---- PlayerImageSelect 0:Normal 1:Big 2:Normal(withShadow) ----
        switch (OptionManager.PlayerImageSelect)
        {
            case 0:
                break;

            // Enlarged image: hides the canvas and applies BIG_SCALE with radiusScale, the same
            // values ScratchColorChange uses for state 1.
            case 1:
                thisCanvas.enabled = false;
                this.transform.localScale = BIG_SCALE;
                thisCollider.radius = radiusScale;
                break;

            case 2:
                break;
        }
    }

    void Start()
    {
        // Cached once here and later changed only by OnPhotonPlayerDisconnected.
        isMasterClient = PhotonNetwork.isMasterClient;

        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            objNum++;
        }

        time = 0;
        sceneNum = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;//1:Normal 2:Time 3:RePaint

        setPos = false;
        calcGazeDistance_bool = false;

        gazePosX_list = new List<float>();
        gazePosY_list = new List<float>();

        // Scenes 1 and 3 place the players at opposite ends of the X axis. Scene 2 places both at
        // x 7.5 on separate Z lanes, with matching end points at x -7.5. Scene 1 reports to
        // TimeManager; scenes 2 and 3 report to TimeManager_NotPaintTheAreaMode.
        switch (sceneNum)
        {
            case 1:
                startPos_F = new Vector3(6.0f, 0.25f, 0.489f);
                startPos_S = new Vector3(-6.0f, 0.25f, 0.489f);
                timeManager = GameObject.Find("ScriptsObject").GetComponent<TimeManager>();
                break;

            case 2:
                startPos_F = new Vector3(7.5f, 0.25f, -1.9f);
                startPos_S = new Vector3(7.5f, 0.25f, 2.6f);
                endPos_F = new Vector3(-7.5f, 0.25f, -1.9f);
                endPos_S = new Vector3(-7.5f, 0.25f, 2.6f);
                timeManager_NotPaintTheAreaMode = GameObject.Find("ScriptsObject").GetComponent<TimeManager_NotPaintTheAreaMode>();
                break;

            case 3:
                startPos_F = new Vector3(6.0f, 0.25f, 0.489f);
                startPos_S = new Vector3(-6.0f, 0.25f, 0.489f);
                timeManager_NotPaintTheAreaMode = GameObject.Find("ScriptsObject").GetComponent<TimeManager_NotPaintTheAreaMode>();
                break;
        }
        trailRendererStartColor_F = new Color(1, 1, 1, ALFA);
        trailRendererStartColor_S = new Color(1, 1, 1, ALFA);
        trailRendererEndColor_F = new Color(1, 1, 1, ALFA);
        trailRendererEndColor_S = new Color(1, 1, 1, ALFA);

        playerOperation = GetComponent<PlayerOperation>();
        trailRenderer = GetComponent<TrailRenderer>();

        variableScripts_PhotonView = GameObject.Find("ScriptsObject").GetComponent<PhotonView>();

        // Takes the second material of the child named Stone; ColorChange writes the player color
        // into it.
        m_Material = transform.Find("Stone").GetComponent<Renderer>().materials[1];
        // Black marks the color as not yet known, and LateUpdate retries the lookup every frame
        // while it stays black, which covers an ID that is not yet 1 or 2.
        thisColor = Color.black;

        debug_PlayerID_int = m_photonView.PlayerId;

        variableScripts = GameObject.Find("ScriptsObject").GetComponent<VariableScripts>();

        // Only the owning client writes its ID into the shared VariableScripts instance.
        if (m_photonView.isMine)
        {
            variableScripts.PlayerID_int = m_photonView.PlayerId;
        }

        switch (m_photonView.PlayerId)
        {
            case 1:
                thisColor = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                break;
            case 2:
                thisColor = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                break;
        }
        ColorChange();
        rb = GetComponent<Rigidbody>();
    }

    void LateUpdate()
    {
        // A changed ID means a new value arrived from the network, so the owner publishes it to
        // VariableScripts again.
        if (debug_PlayerID_int != m_photonView.PlayerId)
        {
            debug_PlayerID_int = m_photonView.PlayerId;
            if (m_photonView.isMine)
            {
                variableScripts.PlayerID_int = m_photonView.PlayerId;
            }
        }

        // Repeats every frame until setPos is true, because SetStartPos only releases the piece
        // after 0.5 seconds of accumulated frame time.
        if (VariableScripts.MaxPlayerCompleted && VariableScripts.StandByOK_bool_1P
            && VariableScripts.StandByOK_bool_2P && setPos == false && !VariableScripts.GameStart)
        {
            SetStartPos();
        }

        if (VariableScripts.GameStart)
        {
            GetGazePos();
            calcGazeDistance_bool = false;  //このラウンドの終了時に計算する
        }

        // Only the owner totals its own gaze path, and only once per finish, because the flag is
        // cleared only while GameStart is set or by ResetValue.
        if (VariableScripts.GameFinish && calcGazeDistance_bool == false && m_photonView.isMine)
        {
            CalcGazeDistance();
            calcGazeDistance_bool = true;
        }

        if (thisColor == Color.black)
        {
            switch (m_photonView.PlayerId)
            {
                case 1:
                    thisColor = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                    break;
                case 2:
                    thisColor = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                    break;
            }
            trailRendererStartColor_F = new Color(1, 1, 1, ALFA);
            trailRendererStartColor_S = new Color(1, 1, 1, ALFA);
            trailRendererEndColor_F = new Color(1, 1, 1, ALFA);
            trailRendererEndColor_S = new Color(1, 1, 1, ALFA);
            ColorChange();
        }
    }

    /// <summary>
    /// ゲーム開始中の視線座標取得
    /// </summary>
    private void GetGazePos()
    {
        gazePosX_list.Add(Input.mousePosition.x);
        gazePosY_list.Add(Input.mousePosition.y);
    }

    /// <summary>
    /// 間隔が小さい視線座標による距離の足し算が行われてるため、正確な移動距離では無い。
    /// 処理が滑らかになる効果がある。
    /// </summary>
    private void CalcGazeDistance()
    {
        float dist = 0;
        // Sums the straight-line lengths between consecutive samples: for samples (0,0), (3,4),
        // (3,10) the total is 5 + 6 = 11. With fewer than two samples the loop does not run and
        // the total is 0.
        for (int i = 0; i < gazePosX_list.Count-1; i++)
        {
            dist += Mathf.Sqrt(Mathf.Pow(gazePosX_list[i + 1] - gazePosX_list[i], 2) + Mathf.Pow(gazePosY_list[i + 1] - gazePosY_list[i], 2));
        }

        // The total is truncated to int before it is passed on, so 11.9 becomes 11.
        switch (sceneNum)
        {
            case 1:
                timeManager.GetTotalDistsance((int)dist);
                break;

            case 2:
                timeManager_NotPaintTheAreaMode.GetTotalDistsance((int)dist);
                break;

            case 3:
                timeManager_NotPaintTheAreaMode.GetTotalDistsance((int)dist);
                break;
        }
    }


    /// <summary>
    /// PhotonIDのやりとりをする。
    /// PhotonIDによってカラー設定を変えるため、開始直後に通信しとく必要がある。
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="info"></param>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The owner writes its PlayerId and other clients overwrite their copy with it, so the
        // read side must take exactly the values sent, in the same order.
        if (stream.isWriting)
        {
            //hogehoge も含め送りたい情報を"Stream"に鬼詰めしていきます。
            //この状態だと、SendNextを使って情報を引っ付けるだけだけど、後でReceivedNext使って取り出してあげるから安心して入れていいよん！
            stream.SendNext(m_photonView.PlayerId);
        }
        else
        {
            //isMyじゃないから、相手側の情報を受け取るってこと。
            //先ほど鬼詰めしていった順番と変えずにReceiveNextで取り出します。
            //これで、isMyじゃないPlayerの情報をこっちに持ってくることができるんです。しゅごい。
            this.m_photonView.PlayerId = (int)stream.ReceiveNext();
        }
    }

    void SetStartPos()
    {
        // IDs other than 1 or 2 leave the position unchanged.
        switch (m_photonView.PlayerId)
        {
            case 1:
                this.transform.position = startPos_F;
                break;
            case 2:
                this.transform.position = startPos_S;
                break;
        }

        // The piece is kinematic while placed so physics cannot push it off the start point. The
        // trail is cleared so no line is drawn from its previous position.
        rb.isKinematic = true;

        Debug.Log("SetPos. ID " + m_photonView.PlayerId);

        trailRenderer.Clear();
        VariableScripts.PlayerSetPosition = true;
        // time resets only in Start and ResetValue, so it takes about 0.5 seconds of LateUpdate
        // calls before physics resumes and setPos ends the placement.
        time += Time.deltaTime;
        if (time >= 0.5f)
        {
            rb.isKinematic = false;
            setPos = true;
        }
    }

    void ColorChange()
    {
        // Both IDs set the same material color, and only the trail color pair differs. The
        // resulting material color is always copied to PlayerOperation, whatever the ID.
        switch (m_photonView.PlayerId)
        {
            case 1:
                m_Material.color = thisColor;
                trailRenderer.startColor = trailRendererStartColor_F;
                trailRenderer.endColor = trailRendererEndColor_F;
                break;
            case 2:
                m_Material.color = thisColor;
                trailRenderer.startColor = trailRendererStartColor_S;
                trailRenderer.endColor = trailRendererEndColor_S;
                break;
        }
        playerOperation.m_Color = m_Material.color;
    }

    /// <summary>
    /// リトライしたときに一部の値をリセットする
    /// </summary>
    public void ResetValue()
    {
        setPos = false;
        calcGazeDistance_bool = false;

        gazePosX_list = new List<float>();
        gazePosY_list = new List<float>();

        time = 0.0f;
    }

    /// <summary>
    /// 終了時のフィールド外のポイントに移動し再度ゲームが開始されないようにする
    /// </summary>
    public void EndPosMove()
    {
        // Moves the piece only if it is not already at its end point, so the goal flag, and for
        // player 2 the RPC to the master client, are sent once per arrival rather than on every
        // call.
        switch (m_photonView.PlayerId)
        {
            case 1:
                if (transform.position != endPos_F)
                {
                    transform.position = endPos_F;
                    VariableScripts.PlayerGoal_1P = true;
                }
                break;

            case 2:
                if (transform.position != endPos_S)
                {
                    transform.position = endPos_S;
                    variableScripts_PhotonView.RPC("RPC_SecondPlayer_Goal", PhotonTargets.MasterClient);
                    VariableScripts.PlayerGoal_2P = true;
                }
                break;
        }
    }


    /// <summary>
    /// シーン遷移完了後に呼ぶ関数。
    /// マスタークライアントでは無い場合にシーン遷移完了フラグをオンにする
    /// </summary>
    public void SceneLoaded()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            //PlayerClient
            VariableScripts.CommunicationFlag = true;
        }
    }

    //プレイヤーが脱落したとき呼ばれるcallback.
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // When the departing player's nickname matches the player attribute, a non-master client
        // takes the player 1 color and marks itself master so this recolor runs at most once.
        // setPos is cleared so start placement happens again.
        if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
        {
            if (!isMasterClient)
            {
                thisColor = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                isMasterClient = true;
                ColorChange();
            }
            setPos = false;
        }
    }

    //For ScratchMode
    public void ScratchColorChange()
    {
        // Reads this piece's state from the room custom properties, using the 1P key for player ID
        // 1 and the 2P key for any other ID.
        PhotonView thisPV = GetComponent<PhotonView>();
        ExitGames.Client.Photon.Hashtable roomCustomRoomProps = PhotonNetwork.room.CustomProperties;
        int playerState = 0;

        if (thisPV.PlayerId == 1)
        {
            playerState = (int)roomCustomRoomProps[VariableScripts.PLAYER_TYPE_STATE_1P];
        }
        else
        {
            playerState = (int)roomCustomRoomProps[VariableScripts.PLAYER_TYPE_STATE_2P];
        }

        // State 1 uses the enlarged shape with the canvas hidden; states 0 and 2 restore the
        // normal shape and show the canvas.
        switch (playerState)
        {
            case 0:
                thisCanvas.enabled = true;
                this.transform.localScale = Normal_SCALE;
                thisCollider.radius = Normal_radiusScale;
                break;
            case 1:
                thisCanvas.enabled = false;
                this.transform.localScale = BIG_SCALE;
                thisCollider.radius = radiusScale;
                break;
            case 2:
                thisCanvas.enabled = true;
                this.transform.localScale = Normal_SCALE;
                thisCollider.radius = Normal_radiusScale;
                break;
        }

        // The null check allows this call to run before Start has assigned trailRenderer.
        if (trailRenderer != null)
        { 
            trailRenderer.Clear();
        }
        switch (thisPV.PlayerId)
        {
            case 1:
                thisColor = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                break;
            case 2:
                thisColor = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                break;
        }
        ColorChange();
    }
}

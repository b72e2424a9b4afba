/*
 * Holds the match state that every scene component shares as static fields. Awake resets that
 * state and keeps it in step between the two competing clients and any gallery clients over
 * Photon. Awake picks a random colour pair from ColorSets. When connected, the master client
 * writes player 1's colours and image into the room custom properties, the other competitor adds
 * player 2's, and gallery clients read both. OnPhotonSerializeView streams flags, timers, counters
 * and ink amounts every tick, and PunRPC methods let clients report goals, ink use, readiness and
 * cheers. ColorUserSelect_PunRPC and PlayerImagechange read colours and images back from the room
 * and call each scene component's refresh method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BayatGames.SaveGameFree;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 各シーンで共通して使う定数や変数
/// </summary>
public class VariableScripts : MonoBehaviour
{

    #region Constant definition

    /// <summary>
    /// ゲーム全体に関わる定数
    /// </summary>
    private const float GAMETIME = 60f; //60秒のバトルタイム
    private const float COUNTDOWNTIME = 8f; //8秒のカウントダウンタイム

    /// <summary>
    /// Number of rows in ColorSets. Random.Range with int bounds excludes the upper bound, so a
    /// colour index drawn with this value as the maximum runs from 0 to 6.
    /// </summary>
    private const int MAXCOLORLANGE = 7; //用意しておく色数

    //スクラッチBGの色管理と歓声の構築について
    private const int MAXCAPACITY = 100;
    /// <summary>
    /// MAXCAPACITY above is the ink gauge maximum that every ink update and reset in this class
    /// clamps or restores to. This bonus equals it, so a cheer bonus with limited ink always fills
    /// the gauge to 100.
    /// </summary>
    private const int CHEERINGHEALNUM = 100;
    /// <summary>
    /// Cheer step: a bonus fires each time a side's cheer counter reaches a multiple of 50, that is
    /// at 50, 100, 150 and so on, checked right after each increment.
    /// </summary>
    private const int THRESHOLD_CHEERING = 50;

    /// <summary>
    /// SaveGame key for the locally saved image display size. Awake and OnMasterClientSwitched fall
    /// back to 3 when nothing has been saved under it.
    /// </summary>
    private const string IMAGE_SIZE = "image_size";

    /// <summary>
    /// These keys index the Photon room custom properties hashtable, so every client must use
    /// exactly the same strings for reads and writes to meet.
    /// </summary>
    public static string KEY_SCENECODE = "SceneCode"; //現在のシーンを表す構造体キー
    public static string KEY_PLAYERNAME_1P = "PlayerName_1P"; //プレイヤー側のプレイヤー名を示す構造体キー
    public static string KEY_PLAYERNAME_2P = "PlayerName_2P"; //プレイヤー側のプレイヤー名を示す構造体キー
    public static string KEY_PLAYERNAME_GALLERY = "PlayerName_Gallery"; //ギャラリー側のプレーヤー名を示す構造体キー
    public static string KEY_GALLERY_WATCHED = "GalleryWatched"; //ギャラリー側の視聴人数を示す構造体キー
    public static string KEY_REPAINT_ENABLED = "RepaintEnabled"; //再描画ボタンの可否を定義する構造体キー
    public static string KEY_INK_LIMITED = "ColorInfinited";   //色の無限使用化を示す構造体キー
    public static string KEY_PLAYER_COLLISION = "PlayerCollision";   //プレイヤー間衝突の有無を示す構造体キー

    //ルーム参加者の属性を示す構造体キー
    public static string PLAYER_ATTRIBUTE_PLAYER = "Player";
    /// <summary>
    /// Photon nicknames that tell the roles apart: competitors use "Player" and spectators
    /// "Gallery". Awake, ResetFlag and the connection callbacks branch on these strings.
    /// </summary>
    public static string PLAYER_ATTRIBUTE_GALLERY = "Gallery";

    /// <summary>
    /// Ink colour is stored as separate float channels plus a name rather than a Color.
    /// RoomPropColorWrite writes all eight 1P and 2P keys together, and ColorUserSelect_PunRPC
    /// reads them back.
    /// </summary>
    public static string PLAYER_INK_COLOR_R_1P = "PlayerInkColor_R_1P";   //1P側のプレイヤーのブラシの色を示す構造体キー
    public static string PLAYER_INK_COLOR_G_1P = "PlayerInkColor_G_1P";   //1P側のプレイヤーのブラシの色を示す構造体キー
    public static string PLAYER_INK_COLOR_B_1P = "PlayerInkColor_B_1P";   //1P側のプレイヤーのブラシの色を示す構造体キー
    public static string PLAYER_INK_COLOR_NAME_1P = "PlayerInkColor_Name_1P";    //1P側のプレイヤーのブラシの色を示す構造体キー
    public static string PLAYER_INK_COLOR_R_2P = "PlayerInkColor_R_2P";   //2P側のプレイヤーのブラシの色を示す構造体キー
    public static string PLAYER_INK_COLOR_G_2P = "PlayerInkColor_G_2P";   //2P側のプレイヤーのブラシの色を示す構造体キー
    public static string PLAYER_INK_COLOR_B_2P = "PlayerInkColor_B_2P";   //2P側のプレイヤーのブラシの色を示す構造体キー
    public static string PLAYER_INK_COLOR_NAME_2P = "PlayerInkColor_Name_2P";    //2P側のプレイヤーのブラシの色を示す構造体キー

    /// <summary>
    /// The BYTE keys carry raw Color32 data from Color32ArrayToByteArray, at 4 bytes per pixel. The
    /// STATE keys carry an int pair {width, height} that ByteArrayToSprite needs to rebuild the
    /// texture, and the SIZE keys carry a float display size.
    /// </summary>
    public static string PLAYER_IMAGE_BYTE_1P = "PlayerImageByte_1P"; //1P側のプレイヤー画像のバイトデータを示す構造体キー
    public static string PLAYER_IMAGE_STATE_1P = "PlayerImageState_1P"; //1P側のプレイヤー画像のサイズを示す構造体キー
    public static string PLAYER_IMAGE_SIZE_1P = "PlayerImageSize_1P"; //1P側のプレイヤー画像の表示サイズを示す構造体キー
    public static string PLAYER_IMAGE_BYTE_2P = "PlayerImageByte_2P"; //2P側のプレイヤー画像のバイトデータを示す構造体キー
    public static string PLAYER_IMAGE_STATE_2P = "PlayerImageState_2P"; //2P側のプレイヤー画像のサイズを示す構造体キー
    public static string PLAYER_IMAGE_SIZE_2P = "PlayerImageSize_2P"; //2P側のプレイヤー画像の表示サイズを示す構造体キー

    /// <summary>
    /// These keys hold OptionManager.PlayerImageSelect. Only the value 2 makes Awake and
    /// OnMasterClientSwitched also publish the image bytes, dimensions and size.
    /// </summary>
    public static string PLAYER_TYPE_STATE_1P = "PlayerTypeState_1P"; //1P側のプレイヤー画像の種類を示す構造体キー
    public static string PLAYER_TYPE_STATE_2P = "PlayerTypeState_2P"; //2P側のプレイヤー画像の種類を示す構造体キー
    #endregion

    #region Participation and reset flags

    /// <summary>
    /// On the receiving side of OnPhotonSerializeView this is read first and decides which of the
    /// streamed values are kept. Awake sets it to true.
    /// </summary>
    public static bool CommunicationFlag;

    /// <summary>
    /// Set to true by OnPhotonPlayerDisconnected when a competitor leaves. Awake clears it.
    /// </summary>
    public static bool ScratchFlag = false;

    /// <summary>
    /// Set to true by ResetValue and NextRound. BoolWaitChange clears it one frame after a
    /// competitor leaves.
    /// </summary>
    public static bool MaxPlayerCompleted = false;

    public static bool GameStart = false;
    public static bool GameFinish = false;
    public static bool PlayerSetPosition = false;
    public static bool ResetStage = false;
    public static bool PlayerStatus_1P = false;
    public static bool PlayerStatus_2P = false;
    public static bool PlayerSetPos_1P = false;
    public static bool PlayerSetPos_2P = false;
    public static bool Retry_1P = false;
    public static bool Retry_2P = false;
    public static bool PlayerSettingEnabled_1P = false;
    public static bool PlayerSettingEnabled_2P = false;
    public static bool PlayerGoal_1P = false;
    public static bool PlayerGoal_2P = false;
    public static bool StandByOK_bool_1P = false;
    public static bool StandByOK_bool_2P = false;
    public static bool RePaint_1P_bool = false;
    public static bool RePaint_2P_bool = false;
    /// <summary>
    /// Current ink per side. InkAmountUpdate_F and _S keep it between 0 and MAXCAPACITY, and Awake,
    /// ResetValue and NextRound refill it.
    /// </summary>
    public static int InkAmount_1P_int;
    public static int InkAmount_2P_int;
    public static int BattleCounter_int = 0;
    /// <summary>
    /// Per-side pixel counters. This class only resets and synchronises them.
    /// </summary>
    public static int BlackCounter_1P = 0;
    public static int BlackCounter_2P = 0;
    public static int WhiteCounter_1P = 0;
    public static int WhiteCounter_2P = 0;
    public static int OtherCounter_1P = 0;
    public static int OtherCounter_2P = 0;
    public static int StageNum = 0;

    #endregion

    #region Shared variable definitions

    /// <summary>
    /// プレイヤー間で使う変数
    /// </summary>
    public static float CountDownTime;
    public static float GameTime;
    public static float Value_1P = 0f;
    public static float Value_2P = 0f;
    public static float MaxPixel;
    /// <summary>
    /// Current brush sizes, which a cheer boost multiplies. originBrushSize_1P and _2P keep the
    /// size that buildUpCounter restores when the boost ends.
    /// </summary>
    public static float BrushSize_1P;
    public static float BrushSize_2P;
    public static float PlayerColor_1P_R = 0;
    public static float PlayerColor_1P_G = 0;
    public static float PlayerColor_1P_B = 0;
    public static float PlayerColor_2P_R = 0;
    public static float PlayerColor_2P_G = 0;
    public static float PlayerColor_2P_B = 0;
    public static string PlayerColorName_1P;
    public static string PlayerColorName_2P;
    /// <summary>
    /// Win totals and the round number survive ResetValue and NextRound. Only Awake and a
    /// competitor leaving set them back to 0.
    /// </summary>
    public static int WinNum_1P_int = 0;
    public static int WinNum_2P_int = 0;
    public static int NowRoundNum = 0;
    public static bool RePaintObjCreateEnabled_bool = false;   //再描画ボタンを出現させるかどうか定義するフラグ
    public static bool InkLimited_bool = false;   //インクを無限補充するか制限を掛けるか定義するフラグ
    public static bool PlayerCollision_bool = false;   //プレイヤー間の衝突を有効化するか定義するフラグ
    public static bool CountDown_bool = false;

    public static int BlackPixelCount; //スクラッチ時にリセットされる黒ピクセル数
    /// <summary>
    /// Per-instance ID that ClickedOkBtn reads: 1 marks the local side as player 1 and 2 as player
    /// 2.
    /// </summary>
    public int PlayerID_int;

    public static bool ImGarrely_bool = false;
    public static int ActiveSceneNum = 0;
    public static float CPU_MoveSpeed_flo = 15f;

    public static string DefaultName = "";
    public static int CheerStatus_GALLERY = 0;


    /// <summary>
    /// 今プレイヤーがCPUかどうかを示すフラグ
    /// </summary>
    public static bool ImCPU = false;

    /// <summary>
    /// Set by ResetFlag. Update waits until both PlayerStatus flags are true before it calls
    /// ResetValue and clears this flag, so the reset runs once.
    /// </summary>
    private bool reset = false;
    /// <summary>
    /// Copy of PhotonNetwork.isMasterClient taken once in Awake while connected.
    /// </summary>
    private bool isMaster = false;
    /// <summary>
    /// Set to true by Awake and again when a competitor disconnects.
    /// </summary>
    private bool FirstContact_bool;

    /// <summary>
    /// ボタンを押した回数の管理は1Pを0，2Pを1として
    /// </summary>
    public static int[] CheeringCounter;
    /// <summary>
    /// Last CheeringCounter values this client has shown effects for. Update plays one particle and
    /// one sound whenever a value differs, so several cheers arriving between two frames produce a
    /// single effect.
    /// </summary>
    private int[] localCheeringCounter;
    /// <summary>
    /// isCheering marks an active brush boost per side, and coolTime adds up its elapsed seconds
    /// until MAX_COOLTIME, with index 0 for 1P and 1 for 2P.
    /// </summary>
    private bool[] isCheering = new bool[2];
    private float[] coolTime = new float[2];
    private float originBrushSize_1P;
    private float originBrushSize_2P;

    /// <summary>
    /// Cheer effect spawn points: index 0 (1P) at x = 6.8 and index 1 (2P) at x = -6.8.
    /// </summary>
    private Vector3[] cheerPos = {
      new Vector3( 6.8f, 2f, 0f ),
      new Vector3( -6.8f, 2f, 0f )
  };
    #endregion

    /// <summary>
    /// ゲーム開始時の演出についての設定
    /// </summary>
    public static float WORDPANEL_STARTTIME = 0.2f;
    public static float WORDPANEL_MAXTIME = 1f;
    /// <summary>
    /// A cheer brush boost lasts 5 accumulated seconds, and each boost multiplies the size by 1.25.
    /// For example, a size of 2 becomes 2.5, and a second boost before the first ends gives 3.125.
    /// </summary>
    public static float MAX_COOLTIME = 5f;
    public static float BUILDUP_BRUSH = 1.25f;

    public static int BattleOfNum = 3;  //指定した回数で負けとなる勝負数

    public static string MyName = "";  //一時的に使う名前

    [SerializeField] private UnityEngine.Canvas standByCanvas = default;
    [SerializeField] private AudioSource selectSE = default;
    [SerializeField] private GameObject sparkEffect = default;
    /// <summary>
    /// Index 0 is spawned for 1P cheers and index 1 for 2P cheers, so the inspector array needs two
    /// entries.
    /// </summary>
    [SerializeField] private GameObject[] cheeringPerticle = default;
    [SerializeField] private RandomSoundPlayer randomSoundPlayer = default;

    //色のテーブルを入れておく
    private Color A_01 = new Color( 0.447f, 0.525f, 0.149f );
    private Color A_02 = new Color( 0.337f, 0.145f, 0.431f );
    private Color B_01 = new Color( 0f, 0.435f, 0.525f );
    private Color B_02 = new Color( 0.851f, 0.224f, 0.306f );
    private Color C_01 = new Color( 0.251f, 0.192f, 0.494f );
    private Color C_02 = new Color( 0.8f, 0.341f, 0.172f );
    private Color D_01 = new Color( 0.827f, 0.278f, 0.471f );
    private Color D_02 = new Color( 0.917f, 0.56f, 0.098f );
    private Color E_01 = new Color( 0.2f, 0.215f, 0.619f );
    private Color E_02 = new Color( 0.517f, 0.607f, 0.105f );
    private Color F_01 = new Color( 0.8f, 0.341f, 0.172f );
    private Color F_02 = new Color( 0.137f, 0.278f, 0.58f );
    private Color G_01 = new Color( 0.258f, 0.537f, 0.266f );
    private Color G_02 = new Color( 0.76f, 0.341f, 0.474f );

    //班ごとの色テーブルを設定
    public static Color[,] ColorSets = new Color[7, 2];

    /// <summary>
    /// Fetched in Awake only when connected. Offline, Start skips everything that uses it.
    /// </summary>
    private PhotonView m_photonView;
    /// <summary>
    /// Set to true in Awake, and to false when the second competitor publishes its own chosen
    /// colour.
    /// </summary>
    private bool secondPlayerDataSendFlag;

    /// <summary>
    /// Sprites rebuilt from the room's image bytes by PlayerImagechange. They are static so that
    /// other components such as PlayerCharaImage can read them, and the Size fields hold the
    /// matching display sizes.
    /// </summary>
    public static Sprite firstPlayerSprite;
    public static Sprite secondPlayerSprite;
    public static float firstPlayerSize;
    public static float secondPlayerSize;

    #region Initialize function

    /// <summary>
    /// シーンが読み込まれた直後
    /// </summary>
    void Awake( )
    {
        // Every static is reset here because static fields keep their values across scene loads.
        // Without this step, returning to the scene would start with the previous match's flags,
        // timers and counters.
        secondPlayerDataSendFlag = true;
        CommunicationFlag = true;
        ScratchFlag = false;
        MaxPlayerCompleted = false;
        GameStart = false;
        GameFinish = false;
        PlayerSetPosition = false;
        ResetStage = false;
        PlayerStatus_1P = false;
        PlayerStatus_2P = false;
        PlayerSetPos_1P = false;
        PlayerSetPos_2P = false;
        Retry_1P = false;
        Retry_2P = false;
        PlayerSettingEnabled_1P = false;
        PlayerSettingEnabled_2P = false;
        PlayerGoal_1P = false;
        PlayerGoal_2P = false;
        StandByOK_bool_1P = false;
        StandByOK_bool_2P = false;
        RePaint_1P_bool = false;
        RePaint_2P_bool = false;
        FirstContact_bool = true;
        CountDown_bool = false;

        ImCPU = false;
        GameTime = GAMETIME;
        CountDownTime = COUNTDOWNTIME;
        Value_1P = 0;
        Value_2P = 0;
        MaxPixel = 1;
        BrushSize_1P = 1;
        BrushSize_2P = 1;
        originBrushSize_1P = 1;
        originBrushSize_2P = 1;
        reset = false;
        BlackCounter_1P = 0;
        WhiteCounter_1P = 0;
        BlackCounter_2P = 0;
        WhiteCounter_2P = 0;
        OtherCounter_1P = 0;
        OtherCounter_2P = 0;
        PlayerColor_1P_R = 0;
        PlayerColor_1P_G = 0;
        PlayerColor_1P_B = 0;
        PlayerColor_2P_R = 0;
        PlayerColor_2P_G = 0;
        PlayerColor_2P_B = 0;
        BlackPixelCount = 1;
        StageNum = 0;
        InkAmount_1P_int = MAXCAPACITY;
        InkAmount_2P_int = MAXCAPACITY;
        BattleCounter_int = 0;
        WinNum_1P_int = 0;
        WinNum_2P_int = 0;
        NowRoundNum = 0;

        // New arrays are created on each Awake. Update indexes both from the first frame, so they
        // must exist before it runs.
        CheeringCounter = new int[2];
        localCheeringCounter = new int[2];

        //色テーブルから班ごとの色　二配列変数にいれる
        for( int i = 0; i < ColorSets.Length; i++ )
        {
            // ColorSets.Length counts all 14 cells of the 7-by-2 array, so i runs from 0 to 13.
            // Rows 0 to 6 receive their pair, and later values of i fall to the default branch.
            switch( i )
            {
                case 0:
                    ColorSets[i, 0] = A_01;
                    ColorSets[i, 1] = A_02;
                    break;
                case 1:
                    ColorSets[i, 0] = B_01;
                    ColorSets[i, 1] = B_02;
                    break;
                case 2:
                    ColorSets[i, 0] = C_01;
                    ColorSets[i, 1] = C_02;
                    break;
                case 3:
                    ColorSets[i, 0] = D_01;
                    ColorSets[i, 1] = D_02;
                    break;
                case 4:
                    ColorSets[i, 0] = E_01;
                    ColorSets[i, 1] = E_02;
                    break;
                case 5:
                    ColorSets[i, 0] = F_01;
                    ColorSets[i, 1] = F_02;
                    break;
                case 6:
                    ColorSets[i, 0] = G_01;
                    ColorSets[i, 1] = G_02;
                    break;
                default:
                    break;
            }
        }

        //ゲームシーンに戻ってきた時だけ
        if( PhotonNetwork.connected )
        {

            // Picks one of the seven pairs. Only the master's pick is published. The other
            // competitor and the gallery take their colours from the room instead.
            int colorIndex = UnityEngine.Random.Range( 0, MAXCOLORLANGE );

            ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

            // These unboxing casts require the room to hold all three option keys as bools. A
            // missing key gives null, and casting null to bool throws.
            RePaintObjCreateEnabled_bool = (bool)roomProperties[KEY_REPAINT_ENABLED];
            InkLimited_bool = (bool)roomProperties[KEY_INK_LIMITED];
            PlayerCollision_bool = (bool)roomProperties[KEY_PLAYER_COLLISION];

            isMaster = PhotonNetwork.isMasterClient; //マスタークライアントの代理を記憶
            m_photonView = GetComponent<PhotonView>();

            // The master is player 1. It publishes its own image settings and both colour slots,
            // then leaves Awake.
            if( PhotonNetwork.isMasterClient )
            {
                PlayerColor_1P_R = ColorSets[colorIndex,0].r;
                PlayerColor_1P_G = ColorSets[colorIndex,0].g;
                PlayerColor_1P_B = ColorSets[colorIndex,0].b;

                PlayerColor_2P_R = ColorSets[colorIndex, 1].r;
                PlayerColor_2P_G = ColorSets[colorIndex, 1].g;
                PlayerColor_2P_B = ColorSets[colorIndex, 1].b;

                switch( colorIndex )
                {
                    case 0:
                        PlayerColorName_1P = "Wasabi";
                        PlayerColorName_2P = "Grape";
                        break;
                    case 1:
                        PlayerColorName_1P = "AquaMarine";
                        PlayerColorName_2P = "Cherry";
                        break;
                    case 2:
                        PlayerColorName_1P = "Pansy";
                        PlayerColorName_2P = "Carrot";
                        break;
                    case 3:
                        PlayerColorName_1P = "Rose";
                        PlayerColorName_2P = "Orange";
                        break;
                    case 4:
                        PlayerColorName_1P = "Sapphire";
                        PlayerColorName_2P = "Leaf";
                        break;
                    case 5:
                        PlayerColorName_1P = "Carrot";
                        PlayerColorName_2P = "Indigo";
                        break;
                    case 6:
                        PlayerColorName_1P = "Grass";
                        PlayerColorName_2P = "Mulberry";
                        break;
                }

                // Image mode 2 publishes the custom image as its raw pixel bytes, its width and
                // height, and the saved display size. For example, a 128x128 texture gives 16384
                // pixels and 65536 bytes. Other modes publish only the mode value.
                if( OptionManager.PlayerImageSelect == 2 )
                {
                    roomProperties[PLAYER_TYPE_STATE_1P] = OptionManager.PlayerImageSelect;
                    byte[] data = Color32ArrayToByteArray( OptionManager.PlayerImageSprite.texture.GetPixels32() );
                    Debug.Log( "data:" + data.Length );
                    roomProperties[PLAYER_IMAGE_BYTE_1P] = data;
                    roomProperties[PLAYER_IMAGE_STATE_1P] = new int[2] { OptionManager.PlayerImageSprite.texture.width, OptionManager.PlayerImageSprite.texture.height };
                    roomProperties[PLAYER_IMAGE_SIZE_1P] = SaveGame.Load<float>( IMAGE_SIZE, 3f );
                    PhotonNetwork.room.SetCustomProperties( roomProperties );
                }
                else
                {
                    roomProperties[PLAYER_TYPE_STATE_1P] = OptionManager.PlayerImageSelect;
                    PhotonNetwork.room.SetCustomProperties( roomProperties );
                }

                // A user-chosen colour overrides only the 1P slot. The 2P colour and name from the
                // random pair stay as they are.
                if( OptionManager.PlayerColorSelect.mode == "user_select" )
                {
                    Debug.Log( "UserSelect");
                    Debug.Log( "Color" + OptionManager.PlayerColorSelect.color );
                    PlayerColor_1P_R = OptionManager.PlayerColorSelect.color.r;
                    PlayerColor_1P_G = OptionManager.PlayerColorSelect.color.g;
                    PlayerColor_1P_B = OptionManager.PlayerColorSelect.color.b;

                    PlayerColorName_1P = "UserSelect";
                }
                // Publishes both slots after any override, so the room holds the final 1P colour.
                // The return skips the competitor and gallery branches below.
                RoomPropColorWrite();
                return;
            }

            else if (PhotonNetwork.player.NickName == PLAYER_ATTRIBUTE_PLAYER )
            {
                // Reached by a competitor that is not the master and plays as 2P. It shows the
                // ready dialog and writes its image settings under the 2P keys.
                standByCanvas.enabled = true;

                if( OptionManager.PlayerImageSelect == 2 )
                {
                    roomProperties[PLAYER_TYPE_STATE_2P] = OptionManager.PlayerImageSelect;
                    byte[] data = Color32ArrayToByteArray( OptionManager.PlayerImageSprite.texture.GetPixels32() );
                    roomProperties[PLAYER_IMAGE_BYTE_2P] = data;
                    roomProperties[PLAYER_IMAGE_STATE_2P] = new int[2] { OptionManager.PlayerImageSprite.texture.width, OptionManager.PlayerImageSprite.texture.height };
                    roomProperties[PLAYER_IMAGE_SIZE_2P] = SaveGame.Load<float>( IMAGE_SIZE, 3f );
                }
                else
                {
                    roomProperties[PLAYER_TYPE_STATE_2P] = OptionManager.PlayerImageSelect;
                }

                // With its own colour, 2P writes its colour to the 2P keys. It then asks the other
                // clients to run ColorUserSelect_PunRPC, which re-reads both slots from the room
                // and refreshes their components.
                if( OptionManager.PlayerColorSelect.mode == "user_select" )
                {
                    secondPlayerDataSendFlag = false;
                    Debug.Log( "UserSelect" );
                    Debug.Log( "Color" + OptionManager.PlayerColorSelect.color );
                    PlayerColor_2P_R = OptionManager.PlayerColorSelect.color.r;
                    PlayerColor_2P_G = OptionManager.PlayerColorSelect.color.g;
                    PlayerColor_2P_B = OptionManager.PlayerColorSelect.color.b;

                    PlayerColorName_2P = "UserSelect";

                    roomProperties[PLAYER_INK_COLOR_R_2P] = OptionManager.PlayerColorSelect.color.r;
                    roomProperties[PLAYER_INK_COLOR_G_2P] = OptionManager.PlayerColorSelect.color.g;
                    roomProperties[PLAYER_INK_COLOR_B_2P] = OptionManager.PlayerColorSelect.color.b;
                    roomProperties[PLAYER_INK_COLOR_NAME_2P] = "UserSelect";


                    PhotonNetwork.room.SetCustomProperties( roomProperties );
                    m_photonView.RPC( "ColorUserSelect_PunRPC", PhotonTargets.Others );
                }
                else
                {
                    // Otherwise the 2P colour is the one the master wrote. These casts require the
                    // master's RoomPropColorWrite values to be in the room before this Awake runs.
                    PlayerColor_2P_R = (float)roomProperties[PLAYER_INK_COLOR_R_2P];
                    PlayerColor_2P_G = (float)roomProperties[PLAYER_INK_COLOR_G_2P];
                    PlayerColor_2P_B = (float)roomProperties[PLAYER_INK_COLOR_B_2P];
                    PlayerColorName_2P = (string)roomProperties[PLAYER_INK_COLOR_NAME_2P];

                    PhotonNetwork.room.SetCustomProperties( roomProperties );
                }

                // The 1P colour is always taken from the room, whatever this client chose.
                PlayerColor_1P_R = (float)roomProperties[PLAYER_INK_COLOR_R_1P];
                PlayerColor_1P_G = (float)roomProperties[PLAYER_INK_COLOR_G_1P];
                PlayerColor_1P_B = (float)roomProperties[PLAYER_INK_COLOR_B_1P];
                PlayerColorName_1P = (string)roomProperties[PLAYER_INK_COLOR_NAME_1P];
            }
            // A separate if rather than else-if. The master has already returned, so this runs for
            // a client whose name is "Gallery" and reads both slots.
            if( PhotonNetwork.playerName == PLAYER_ATTRIBUTE_GALLERY )
            {
                PlayerColor_1P_R = (float)roomProperties[PLAYER_INK_COLOR_R_1P];
                PlayerColor_1P_G = (float)roomProperties[PLAYER_INK_COLOR_G_1P];
                PlayerColor_1P_B = (float)roomProperties[PLAYER_INK_COLOR_B_1P];
                PlayerColorName_1P = (string)roomProperties[PLAYER_INK_COLOR_NAME_1P];

                PlayerColor_2P_R = (float)roomProperties[PLAYER_INK_COLOR_R_2P];
                PlayerColor_2P_G = (float)roomProperties[PLAYER_INK_COLOR_G_2P];
                PlayerColor_2P_B = (float)roomProperties[PLAYER_INK_COLOR_B_2P];
                PlayerColorName_2P = (string)roomProperties[PLAYER_INK_COLOR_NAME_2P];
            }
        }
        #region WithoutPUN
        else
        {
            // Offline, both sides play on this one client. The ready dialog shows, colours are
            // chosen locally, and nothing is written to a room.
            standByCanvas.enabled = true;
            int colorIndex = UnityEngine.Random.Range( 0, MAXCOLORLANGE );

            PlayerColor_1P_R = ColorSets[colorIndex, 0].r;
            PlayerColor_1P_G = ColorSets[colorIndex, 0].g;
            PlayerColor_1P_B = ColorSets[colorIndex, 0].b;

            PlayerColor_2P_R = ColorSets[colorIndex, 1].r;
            PlayerColor_2P_G = ColorSets[colorIndex, 1].g;
            PlayerColor_2P_B = ColorSets[colorIndex, 1].b;

            switch( colorIndex )
            {
                case 0:
                    PlayerColorName_1P = "Wasabi";
                    PlayerColorName_2P = "Grape";
                    break;
                case 1:
                    PlayerColorName_1P = "AquaMarine";
                    PlayerColorName_2P = "Cherry";
                    break;
                case 2:
                    PlayerColorName_1P = "Pansy";
                    PlayerColorName_2P = "Carrot";
                    break;
                case 3:
                    PlayerColorName_1P = "Rose";
                    PlayerColorName_2P = "Orange";
                    break;
                case 4:
                    PlayerColorName_1P = "Sapphire";
                    PlayerColorName_2P = "Leaf";
                    break;
                case 5:
                    PlayerColorName_1P = "Carrot";
                    PlayerColorName_2P = "Indigo";
                    break;
                case 6:
                    PlayerColorName_1P = "Grass";
                    PlayerColorName_2P = "Mulberry";
                    break;
            }

            if( OptionManager.PlayerColorSelect.mode == "user_select" )
            {
                Debug.Log( "UserSelect" );
                Debug.Log( "Color" + OptionManager.PlayerColorSelect.color );
                PlayerColor_1P_R = OptionManager.PlayerColorSelect.color.r;
                PlayerColor_1P_G = OptionManager.PlayerColorSelect.color.g;
                PlayerColor_1P_B = OptionManager.PlayerColorSelect.color.b;

                PlayerColorName_1P = "UserSelect";
            }
        }

        #endregion
    }

    /// <summary>
    /// シーンの作成処理が完了して最初に呼ばれる
    /// </summary>
    void Start( )
    {
        // When offline, m_photonView was never fetched in Awake, so nothing networked runs.
        // BoolWaitChange calls this method again after a competitor leaves.
        if( PhotonNetwork.connected )
        {
            // Rebuilds PUN's cached list of components on this object that it searches for PunRPC
            // methods.
            m_photonView.RefreshRpcMonoBehaviourCache();

            StartCoroutine( DelayedPlayerImageChange() );
        }
    }

    /// <summary>
    /// Refreshes the RPC cache at the end of the frame, waits 2.5 seconds in total, and then makes
    /// every client rebuild both player sprites from the room. It refreshes the cache once more
    /// afterwards.
    /// </summary>
    private IEnumerator DelayedPlayerImageChange( )
    {
        yield return new WaitForEndOfFrame();
        m_photonView.RefreshRpcMonoBehaviourCache();

        yield return new WaitForSeconds( 1.5f );

        yield return new WaitForSeconds( 1f );
        // PhotonTargets.All includes this client, so the sender rebuilds its own sprites too.
        m_photonView.RPC( "PlayerImagechange", PhotonTargets.All );

        yield return new WaitForEndOfFrame();
        m_photonView.RefreshRpcMonoBehaviourCache();
    }

    #endregion

    #region Update function

    /// <summary>
    /// 毎フレーム呼ばれる
    /// </summary>
    void Update( )
    {
        // Deferred reset requested by ResetFlag. It runs at most once, on the first frame when
        // both statuses are true.
        if( reset == true && PlayerStatus_1P == true && PlayerStatus_2P == true )
        {
            ResetValue();
            reset = false;
        }

        // Debug key: re-reads the three option flags from the room. PhotonNetwork.room exists only
        // while in a room.
        if( Input.GetKeyDown( KeyCode.G ) )
        {
            ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

            RePaintObjCreateEnabled_bool = (bool)roomProperties[KEY_REPAINT_ENABLED];
            InkLimited_bool = (bool)roomProperties[KEY_INK_LIMITED];
            PlayerCollision_bool = (bool)roomProperties[KEY_PLAYER_COLLISION];

            Debug.Log( "Get!!" );
        }

        // While a boost is active, this client sends buildUpCounter to the master every frame. The
        // master adds its own Time.deltaTime per received call, so the 5-second limit is counted
        // in the master's frame times.
        if( isCheering[0] == true )
        {
            m_photonView.RPC( "buildUpCounter", PhotonTargets.MasterClient, "1P" );
        }

        if( isCheering[1] == true )
        {
            m_photonView.RPC( "buildUpCounter", PhotonTargets.MasterClient, "2P" );
        }

        // A change in the synchronised counter, from a local Cheering or a received stream, spawns
        // the side's particle and plays a random cheer sound once.
        if( CheeringCounter[0] != localCheeringCounter[0] )
        {
            localCheeringCounter[0] = CheeringCounter[0];
            Instantiate( cheeringPerticle[0], cheerPos[0], cheeringPerticle[0].transform.rotation );
            randomSoundPlayer.Played();
        }

        if( CheeringCounter[1] != localCheeringCounter[1] )
        {
            localCheeringCounter[1] = CheeringCounter[1];
            Instantiate( cheeringPerticle[1], cheerPos[1], cheeringPerticle[1].transform.rotation );
            randomSoundPlayer.Played();
        }
    }

    /// <summary>
    /// 怒涛の共通処理
    /// </summary>
    void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
    {
        // The write order is the wire format: 42 values, each read back at the same position on
        // the other side. Adding, removing or reordering any SendNext needs the same change in
        // both read branches.
        if( stream.isWriting )
        {
            stream.SendNext( CommunicationFlag );
            stream.SendNext( MaxPlayerCompleted );
            stream.SendNext( GameStart );
            stream.SendNext( GameFinish );
            stream.SendNext( PlayerSetPosition );
            stream.SendNext( PlayerStatus_1P );
            stream.SendNext( Retry_1P );
            stream.SendNext( PlayerSettingEnabled_1P );
            stream.SendNext( PlayerGoal_1P );
            stream.SendNext( GameTime );
            stream.SendNext( CountDownTime );
            stream.SendNext( Value_1P );
            stream.SendNext( Value_2P );
            stream.SendNext( BrushSize_1P );
            stream.SendNext( PlayerColor_1P_R );
            stream.SendNext( PlayerColor_1P_G );
            stream.SendNext( PlayerColor_1P_B );
            stream.SendNext( BlackCounter_1P );
            stream.SendNext( WhiteCounter_1P );
            stream.SendNext( BlackCounter_2P );
            stream.SendNext( WhiteCounter_2P );
            stream.SendNext( OtherCounter_1P );
            stream.SendNext( OtherCounter_2P );
            stream.SendNext( StageNum );
            stream.SendNext( StandByOK_bool_1P );
            stream.SendNext( PlayerStatus_2P );
            stream.SendNext( Retry_2P );
            stream.SendNext( PlayerSettingEnabled_2P );
            stream.SendNext( PlayerGoal_2P );
            stream.SendNext( BrushSize_2P );
            stream.SendNext( StandByOK_bool_2P );
            stream.SendNext( RePaint_1P_bool );
            stream.SendNext( RePaint_2P_bool );
            stream.SendNext( InkAmount_1P_int );
            stream.SendNext( InkAmount_2P_int );
            stream.SendNext( BattleCounter_int );
            stream.SendNext( WinNum_1P_int );
            stream.SendNext( WinNum_2P_int );
            stream.SendNext( NowRoundNum );
            stream.SendNext( CheeringCounter );
            stream.SendNext( originBrushSize_1P );
            stream.SendNext( originBrushSize_2P );




        }
        else
        {
            // This first value picks the branch. When it is true, all 41 following values are
            // applied.
            CommunicationFlag = (bool)stream.ReceiveNext();

            if( CommunicationFlag == true )
            {
                MaxPlayerCompleted = (bool)stream.ReceiveNext();
                GameStart = (bool)stream.ReceiveNext();
                GameFinish = (bool)stream.ReceiveNext();
                PlayerSetPosition = (bool)stream.ReceiveNext();
                PlayerStatus_1P = (bool)stream.ReceiveNext();
                Retry_1P = (bool)stream.ReceiveNext();
                PlayerSettingEnabled_1P = (bool)stream.ReceiveNext();
                PlayerGoal_1P = (bool)stream.ReceiveNext();
                GameTime = (float)stream.ReceiveNext();
                CountDownTime = (float)stream.ReceiveNext();
                Value_1P = (float)stream.ReceiveNext();
                Value_2P = (float)stream.ReceiveNext();
                BrushSize_1P = (float)stream.ReceiveNext();
                PlayerColor_1P_R = (float)stream.ReceiveNext();
                PlayerColor_1P_G = (float)stream.ReceiveNext();
                PlayerColor_1P_B = (float)stream.ReceiveNext();
                BlackCounter_1P = (int)stream.ReceiveNext();
                WhiteCounter_1P = (int)stream.ReceiveNext();
                BlackCounter_2P = (int)stream.ReceiveNext();
                WhiteCounter_2P = (int)stream.ReceiveNext();
                OtherCounter_1P = (int)stream.ReceiveNext();
                OtherCounter_2P = (int)stream.ReceiveNext();
                StageNum = (int)stream.ReceiveNext();
                StandByOK_bool_1P = (bool)stream.ReceiveNext();
                PlayerStatus_2P = (bool)stream.ReceiveNext();
                Retry_2P = (bool)stream.ReceiveNext();
                PlayerSettingEnabled_2P = (bool)stream.ReceiveNext();
                PlayerGoal_2P = (bool)stream.ReceiveNext();
                BrushSize_2P = (float)stream.ReceiveNext();
                StandByOK_bool_2P = (bool)stream.ReceiveNext();
                RePaint_1P_bool = (bool)stream.ReceiveNext();
                RePaint_2P_bool = (bool)stream.ReceiveNext();
                InkAmount_1P_int = (int)stream.ReceiveNext();
                InkAmount_2P_int = (int)stream.ReceiveNext();
                BattleCounter_int = (int)stream.ReceiveNext();
                WinNum_1P_int = (int)stream.ReceiveNext();
                WinNum_2P_int = (int)stream.ReceiveNext();
                NowRoundNum = (int)stream.ReceiveNext();
                // The received array replaces the local reference. Update notices the change by
                // comparing it with localCheeringCounter.
                CheeringCounter = (int[])stream.ReceiveNext();
                originBrushSize_1P = (float)stream.ReceiveNext();
                originBrushSize_2P = (float)stream.ReceiveNext();
            }
            else
            {
                // When the flag is false, every value is still read in order to keep the stream
                // aligned. Game phase, timers, colours and pixel counters are discarded, and only
                // PlayerStatus_1P and the values from StandByOK_bool_1P onward are kept.
                bool tokuha = (bool)stream.ReceiveNext();
                bool tokuha_2 = (bool)stream.ReceiveNext();
                bool tokuha_3 = (bool)stream.ReceiveNext();
                bool tokuha_4 = (bool)stream.ReceiveNext();
                PlayerStatus_1P = (bool)stream.ReceiveNext();
                bool tokuha_5 = (bool)stream.ReceiveNext();
                bool tokuha_6 = (bool)stream.ReceiveNext();
                bool tokuha_7 = (bool)stream.ReceiveNext();
                float tokuha_8 = (float)stream.ReceiveNext();
                float tokuha_9 = (float)stream.ReceiveNext();
                float tokuha_10 = (float)stream.ReceiveNext();
                float tokuha_11 = (float)stream.ReceiveNext();
                float tokuha_12 = (float)stream.ReceiveNext();
                float tokuha_13 = (float)stream.ReceiveNext();
                float tokuha_14 = (float)stream.ReceiveNext();
                float tokuha_15 = (float)stream.ReceiveNext();
                int tokuha_16 = (int)stream.ReceiveNext();
                int tokuha_17 = (int)stream.ReceiveNext();
                int tokuha_18 = (int)stream.ReceiveNext();
                int tokuha_19 = (int)stream.ReceiveNext();
                int tokuha_20 = (int)stream.ReceiveNext();
                int tokuha_21 = (int)stream.ReceiveNext();
                int tokuha_22 = (int)stream.ReceiveNext();
                StandByOK_bool_1P = (bool)stream.ReceiveNext();
                PlayerStatus_2P = (bool)stream.ReceiveNext();
                Retry_2P = (bool)stream.ReceiveNext();
                PlayerSettingEnabled_2P = (bool)stream.ReceiveNext();
                PlayerGoal_2P = (bool)stream.ReceiveNext();
                BrushSize_2P = (float)stream.ReceiveNext();
                StandByOK_bool_2P = (bool)stream.ReceiveNext();
                RePaint_1P_bool = (bool)stream.ReceiveNext();
                RePaint_2P_bool = (bool)stream.ReceiveNext();
                InkAmount_1P_int = (int)stream.ReceiveNext();
                InkAmount_2P_int = (int)stream.ReceiveNext();
                BattleCounter_int = (int)stream.ReceiveNext();
                WinNum_1P_int = (int)stream.ReceiveNext();
                WinNum_2P_int = (int)stream.ReceiveNext();
                NowRoundNum = (int)stream.ReceiveNext();
                CheeringCounter = (int[])stream.ReceiveNext();
                originBrushSize_1P = (float)stream.ReceiveNext();
                originBrushSize_2P = (float)stream.ReceiveNext();
            }

        }
    }

    #region ButtonPush Events

    /// <summary>
    /// Other Client Reset
    /// </summary>
    public void ResetFlag( )
    {
        // Marks this client as asking for a restart. Update performs ResetValue later, once both
        // PlayerStatus flags are true.
        reset = true;
        Retry_1P = true;

        // A non-master competitor (2P) tells the master its current status. RPCFunc on the master
        // then sets PlayerStatus_2P and Retry_2P.
        if( PhotonNetwork.connected && !PhotonNetwork.isMasterClient && PhotonNetwork.playerName == PLAYER_ATTRIBUTE_PLAYER )
        {
            m_photonView.RPC( "RPCFunc", PhotonTargets.MasterClient, PlayerStatus_2P );
        }

    }

    public void ClickedOkBtn( )
    {
        if( PhotonNetwork.connected )
        {
            // PlayerID_int 1 readies player 1 locally. ID 2 readies player 2 and also tells the
            // master, because the master's flag is the one it streams. Any other ID changes
            // nothing.
            switch( PlayerID_int )
            {
                case 1:
                    StandByOK_bool_1P = true;
                    standByCanvas.enabled = false;
                    break;
                case 2:
                    StandByOK_bool_2P = true;
                    m_photonView.RPC( "RPC_StandByOK_S_bool", PhotonTargets.MasterClient );
                    standByCanvas.enabled = false;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Offline, one button readies both sides at once.
            StandByOK_bool_1P = true;
            StandByOK_bool_2P = true;
            standByCanvas.enabled = false;
        }

        // The select sound plays in every case, including an unrecognised ID.
        selectSE.Play();

    }

    public void ResetValue( )
    {
        // Restarts the round: game phase, goals, repaint flags, ink, timers and the cheer state
        // are cleared. Win counts, round numbers and brush sizes are left unchanged.
        MaxPlayerCompleted = true;
        GameStart = false;
        GameFinish = false;
        ResetStage = false;
        PlayerGoal_1P = false;
        PlayerGoal_2P = false;
        RePaint_1P_bool = false;
        RePaint_2P_bool = false;
        InkAmount_1P_int = MAXCAPACITY;
        InkAmount_2P_int = MAXCAPACITY;
        GameTime = GAMETIME;
        CountDownTime = COUNTDOWNTIME;
        Value_1P = 0;
        Value_2P = 0;

        isCheering[0] = false;
        isCheering[1] = false;
        CheeringCounter[0] = 0;
        CheeringCounter[1] = 0;
        coolTime[0] = 0;
        coolTime[1] = 0;
    }

    #endregion

    #endregion

    #region Callback function

    /// <summary>
    /// AFKによってmaster clientが変更された時
    /// </summary>
    /// <param name="newMasterClient">New master client.</param>
    void OnMasterClientSwitched( PhotonPlayer newMasterClient )
    {
        // Runs on the competitor that becomes the new master after the old one leaves. It moves
        // itself into the 1P name slot and clears 2P, then republishes its image under the 1P
        // keys. When it chose its own colour, it also swaps the colour slots.
        if( PhotonNetwork.player.NickName == PLAYER_ATTRIBUTE_PLAYER && PhotonNetwork.player == newMasterClient )
        {
            ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

            Debug.Log( "1P_Name:" + (string)roomProperties[KEY_PLAYERNAME_1P] );
            Debug.Log( "2P_Name:" + (string)roomProperties[KEY_PLAYERNAME_2P] );
            Debug.Log( "My_Name:" + MyName );

            roomProperties[KEY_PLAYERNAME_1P] = MyName;
            roomProperties[KEY_PLAYERNAME_2P] = "";

            PhotonNetwork.room.SetCustomProperties( roomProperties );

            Debug.Log( "1P_Name:" + (string)roomProperties[KEY_PLAYERNAME_1P] );
            Debug.Log( "2P_Name:" + (string)roomProperties[KEY_PLAYERNAME_2P] );
            Debug.Log( "My_Name:" + MyName );

            Debug.Log( "PlayerTypeState1P:" + (int)roomProperties[PLAYER_TYPE_STATE_1P] );
            Debug.Log( "PlayerTypeState2P:" + (int)roomProperties[PLAYER_TYPE_STATE_2P] );
            if( OptionManager.PlayerImageSelect == 2 )
            {
                roomProperties[PLAYER_TYPE_STATE_1P] = OptionManager.PlayerImageSelect;
                byte[] data = Color32ArrayToByteArray( OptionManager.PlayerImageSprite.texture.GetPixels32() );
                Debug.Log( "data:" + data.Length );
                roomProperties[PLAYER_IMAGE_BYTE_1P] = data;
                roomProperties[PLAYER_IMAGE_STATE_1P] = new int[2] { OptionManager.PlayerImageSprite.texture.width, OptionManager.PlayerImageSprite.texture.height };
                roomProperties[PLAYER_IMAGE_SIZE_1P] = SaveGame.Load<float>( IMAGE_SIZE, 3f );
                PhotonNetwork.room.SetCustomProperties( roomProperties );
            }
            else
            {
                roomProperties[PLAYER_TYPE_STATE_1P] = OptionManager.PlayerImageSelect;
                PhotonNetwork.room.SetCustomProperties( roomProperties );
            }

            Debug.Log( "PlayerTypeState1P_:" + (int)roomProperties[PLAYER_TYPE_STATE_1P] );
            Debug.Log( "PlayerTypeState2P_:" + (int)roomProperties[PLAYER_TYPE_STATE_2P] );

            if( OptionManager.PlayerColorSelect.mode == "user_select" )
            {
                Debug.Log( "PlayerTypeState_INK Shange");

                // Swap: the former 2P values go to the 1P keys and the 1P values to the 2P keys.
                // Afterwards this client's own colour sits in the 1P slot, and the local names are
                // re-read from the swapped room values.
                roomProperties[PLAYER_INK_COLOR_R_2P] = PlayerColor_1P_R;
                roomProperties[PLAYER_INK_COLOR_G_2P] = PlayerColor_1P_G;
                roomProperties[PLAYER_INK_COLOR_B_2P] = PlayerColor_1P_B;
                roomProperties[PLAYER_INK_COLOR_NAME_2P] = PlayerColorName_1P;
                roomProperties[PLAYER_INK_COLOR_R_1P] = PlayerColor_2P_R;
                roomProperties[PLAYER_INK_COLOR_G_1P] = PlayerColor_2P_G;
                roomProperties[PLAYER_INK_COLOR_B_1P] = PlayerColor_2P_B;
                roomProperties[PLAYER_INK_COLOR_NAME_1P] = PlayerColorName_2P;
                PhotonNetwork.room.SetCustomProperties( roomProperties );

                PlayerColorName_1P = (string)roomProperties[PLAYER_INK_COLOR_NAME_1P];
                PlayerColorName_2P = (string)roomProperties[PLAYER_INK_COLOR_NAME_2P];

                Debug.Log( "PlayerTypeState_INK Changed" );
            }

            // Sent to all clients including this one, so every client re-reads the colours from
            // the room and refreshes its components.
            m_photonView.RPC( "ColorUserSelect_PunRPC", PhotonTargets.All );

        }
    }

    void OnPhotonPlayerDisconnected( PhotonPlayer player )
    {
        // Only a competitor leaving resets the match state. A gallery client leaving changes
        // nothing here.
        if( player.NickName == PLAYER_ATTRIBUTE_PLAYER )
        {
            ScratchFlag = true;
            GameStart = false;
            GameFinish = false;
            PlayerSetPosition = false;
            ResetStage = false;
            PlayerSettingEnabled_1P = false;
            PlayerSettingEnabled_2P = false;
            PlayerGoal_1P = false;
            PlayerGoal_2P = false;
            StandByOK_bool_1P = false;
            StandByOK_bool_2P = false;
            RePaint_1P_bool = false;
            RePaint_2P_bool = false;
            FirstContact_bool = true;
            GameTime = GAMETIME;
            CountDownTime = COUNTDOWNTIME;
            Retry_1P = false;
            Retry_2P = false;
            Value_1P = 0;
            Value_2P = 0;
            InkAmount_1P_int = MAXCAPACITY;
            InkAmount_2P_int = MAXCAPACITY;
            // BrushSize_1P takes the 2P value, and BrushSize_2P goes back to 1.
            BrushSize_1P = BrushSize_2P;
            BrushSize_2P = 1f;
            BattleCounter_int = 0;
            WinNum_1P_int = 0;
            WinNum_2P_int = 0;
            NowRoundNum = 0;
            CountDown_bool = false;

            if( standByCanvas.enabled )
            {
                standByCanvas.enabled = false;
            }
            // The coroutine clears MaxPlayerCompleted after the frame ends and reruns Start, which
            // schedules a fresh image rebuild.
            StartCoroutine( BoolWaitChange() );
        }

    }

    void OnPhotonPlayerConnected( PhotonPlayer player )
    {
        Debug.Log(player.NickName + "が入ってきた");
        // A joining competitor resets the game phase and timers. Only competitors, not gallery
        // clients, see the ready dialog again.
        if( player.NickName == PLAYER_ATTRIBUTE_PLAYER )
        {
            GameStart = false;
            GameFinish = false;
            PlayerSetPosition = false;
            ResetStage = false;
            GameTime = GAMETIME;
            CountDownTime = COUNTDOWNTIME;
            Value_1P = 0;
            Value_2P = 0;

            if( PhotonNetwork.playerName == PLAYER_ATTRIBUTE_PLAYER )
            {
                standByCanvas.enabled = true;
            }
        }
    }

    #endregion

    #region PunRPC

    /// <summary>
    /// Runs on the master and is sent by ResetFlag on 2P. It records 2P's status and retry request,
    /// so the master's Update can reset once both statuses are true.
    /// </summary>
    [PunRPC]
    public void RPCFunc( bool PlayerStatus )
    {
        Debug.Log( "RPCFunc" );
        PlayerStatus_2P = PlayerStatus;
        Retry_2P = true;
    }

    [PunRPC]
    public void RPC_SecondPlayerSetPos( )
    {
        PlayerSetPosition = true;
    }

    [PunRPC]
    public void RPC_SetPlayer_StatesSecond( bool PlayerStatus )
    {
        PlayerSettingEnabled_2P = PlayerStatus;
    }

    /// <summary>
    /// Also stores the new size as the original, so a cheer boost ending later returns to this size
    /// rather than to an older one.
    /// </summary>
    [PunRPC]
    public void RPC_BrushSize_1P_Change( float f )
    {
        BrushSize_1P = f;
        originBrushSize_1P = BrushSize_1P;
    }

    [PunRPC]
    public void RPC_BrushSize_2P_Change( float f )
    {
        BrushSize_2P = f;
        originBrushSize_2P = BrushSize_2P;
    }


    [PunRPC]
    public void RPC_SecondPlayer_Goal( )
    {
        PlayerGoal_2P = true;
    }

    [PunRPC]
    public void RPC_StandByOK_S_bool( )
    {
        StandByOK_bool_2P = true;
    }

    [PunRPC]
    public void RePaintBool_S( bool b )
    {
        RePaint_2P_bool = b;
    }

    /// <summary>
    /// Adds a signed delta and clamps the result into 0..MAXCAPACITY. For example, 95 + 10 gives
    /// 105, clamped to 100, and 3 + (-5) gives -2, clamped to 0.
    /// </summary>
    [PunRPC]
    public void InkAmountUpdate_F( int i )
    {
        InkAmount_1P_int += i;

        if( InkAmount_1P_int >= MAXCAPACITY )
        {
            InkAmount_1P_int = MAXCAPACITY;
        }
        else if( InkAmount_1P_int <= 0 )
        {
            InkAmount_1P_int = 0;
        }
    }

    /// <summary>
    /// Sets the value as given. Unlike InkAmountUpdate_F, it applies no clamp.
    /// </summary>
    [PunRPC]
    public void InkAmountReset_F( int i )
    {
        InkAmount_1P_int = i;
    }

    [PunRPC]
    public void InkAmountUpdate_S( int i )
    {
        InkAmount_2P_int += i;

        if( InkAmount_2P_int >= MAXCAPACITY )
        {
            InkAmount_2P_int = MAXCAPACITY;
        }
        else if( InkAmount_2P_int <= 0 )
        {
            InkAmount_2P_int = 0;
        }
    }

    [PunRPC]
    public void InkAmountReset_S( int i )
    {
        InkAmount_2P_int = i;
    }

    /// <summary>
    /// Online, the spark is created with PhotonNetwork.Instantiate from a resource named
    /// "SparkParticle", so it is a networked object. Offline, the serialized prefab is used. In
    /// both cases it is turned 90 degrees about x.
    /// </summary>
    [PunRPC]
    public void MakeEffect( Vector3 pos )
    {
        GameObject tmpObj;

        if( PhotonNetwork.connected )
        {
            tmpObj = PhotonNetwork.Instantiate( "SparkParticle", pos, Quaternion.identity, 0 );
        }
        else
        {
            tmpObj = Instantiate( sparkEffect, pos, Quaternion.identity );
        }

        tmpObj.transform.eulerAngles = new Vector3( 90f, 0f, 0f );
    }

    /// <summary>
    /// Like ResetValue, but it marks the stage for reset and sets both sides ready and enabled, so
    /// the next round needs no new OK press. Cheer state is not touched here.
    /// </summary>
    [PunRPC]
    public void NextRound( )
    {
        MaxPlayerCompleted = true;
        GameStart = false;
        GameFinish = false;
        ResetStage = true;
        PlayerGoal_1P = false;
        PlayerGoal_2P = false;
        RePaint_1P_bool = false;
        RePaint_2P_bool = false;
        StandByOK_bool_1P = true;
        StandByOK_bool_2P = true;
        PlayerSettingEnabled_1P = true;
        PlayerSettingEnabled_2P = true;
        InkAmount_1P_int = MAXCAPACITY;
        InkAmount_2P_int = MAXCAPACITY;
        GameTime = GAMETIME;
        CountDownTime = COUNTDOWNTIME;
        Value_1P = 0;
        Value_2P = 0;
    }

    /// <summary>
    /// Counts a cheer only while GameStart is true, and ignores IDs other than "1P" and "2P". The
    /// counter goes up by one for each call, and the bonus is checked right after.
    /// </summary>
    [PunRPC]
    void Cheering( string playerID )
    {
        if( GameStart )
        {
            if( playerID == "1P" )
            {
                CheeringCounter[0]++;
                Debug.Log( "Cheers!!!" );

                // Example: the 50th cheer gives 50 % 50 == 0 and grants a bonus. The 51st gives 1
                // and grants nothing.
                if( CheeringCounter[0] % THRESHOLD_CHEERING == 0 )
                {
                    if( InkLimited_bool == true )
                    {
                        // With limited ink, the bonus refills ink: 40 + 100 gives 140, clamped to
                        // 100.
                        InkAmount_1P_int += CHEERINGHEALNUM;
                        if( InkAmount_1P_int >= MAXCAPACITY )
                        {
                            InkAmount_1P_int = MAXCAPACITY;
                        }
                    }
                    else
                    {
                        // With unlimited ink, the bonus is a brush boost instead: the size is
                        // multiplied by 1.25, and isCheering makes Update start the cool-down
                        // calls.
                        BrushSize_1P *= BUILDUP_BRUSH;
                        isCheering[0] = true;
                    }
                }

            }
            else if( playerID == "2P" )
            {
                CheeringCounter[1]++;
                Debug.Log( "Cheers!!!" );

                if( CheeringCounter[1] % THRESHOLD_CHEERING == 0 )
                {
                    if( InkLimited_bool == true )
                    {
                        InkAmount_2P_int += CHEERINGHEALNUM;
                        if( InkAmount_2P_int >= MAXCAPACITY )
                        {
                            InkAmount_2P_int = MAXCAPACITY;
                        }
                    }
                    else
                    {
                        BrushSize_2P *= BUILDUP_BRUSH;
                        isCheering[1] = true;
                    }
                }
            }
        }

    }

    //クールタイムの構築
    [PunRPC]
    void buildUpCounter( string playerID )
    {
        // Adds one frame's deltaTime per call. Once MAX_COOLTIME accumulates, the brush returns to
        // its original size and the boost ends, which stops Update from sending further calls.
        if( playerID == "1P" )
        {
            coolTime[0] += Time.deltaTime;

            if( coolTime[0] >= MAX_COOLTIME )
            {
                BrushSize_1P = originBrushSize_1P;
                coolTime[0] = 0;
                isCheering[0] = false;
            }

        }
        else if( playerID == "2P" )
        {
            coolTime[1] += Time.deltaTime;

            if( coolTime[1] >= MAX_COOLTIME )
            {
                BrushSize_2P = originBrushSize_2P;
                coolTime[1] = 0;
                isCheering[1] = false;
            }

        }
    }


    /// <summary>
    /// Copies this client's three channels and name for each side into the room. The master calls
    /// it at the end of its Awake branch.
    /// </summary>
    private void RoomPropColorWrite( )
    {
        ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

        roomProperties[PLAYER_INK_COLOR_R_1P] = PlayerColor_1P_R;
        roomProperties[PLAYER_INK_COLOR_G_1P] = PlayerColor_1P_G;
        roomProperties[PLAYER_INK_COLOR_B_1P] = PlayerColor_1P_B;
        roomProperties[PLAYER_INK_COLOR_NAME_1P] = PlayerColorName_1P;

        roomProperties[PLAYER_INK_COLOR_R_2P] = PlayerColor_2P_R;
        roomProperties[PLAYER_INK_COLOR_G_2P] = PlayerColor_2P_G;
        roomProperties[PLAYER_INK_COLOR_B_2P] = PlayerColor_2P_B;
        roomProperties[PLAYER_INK_COLOR_NAME_2P] = PlayerColorName_2P;

        PhotonNetwork.room.SetCustomProperties( roomProperties );

        Debug.Log( "1R:" + PlayerColor_1P_R );
        Debug.Log( "1G:" + PlayerColor_1P_G );
        Debug.Log( "1B:" + PlayerColor_1P_B );

        Debug.Log( "OP_R:" + OptionManager.PlayerColorSelect.color.r );
        Debug.Log( "OP_G:" + OptionManager.PlayerColorSelect.color.g );
        Debug.Log( "OP_B:" + OptionManager.PlayerColorSelect.color.b );

        Debug.Log( "1P:" + PlayerColorName_1P );
        Debug.Log( "2P:" + PlayerColorName_2P );

        Debug.Log( "RoomPropColorWrite" );
    }
    /// <summary>
    /// Debug keys. F logs the room colours, player IDs and names. G logs the image types and the 1P
    /// colour name. Both read PhotonNetwork.room.
    /// </summary>
    private void FixedUpdate( )
    {
        if( Input.GetKeyDown( KeyCode.F ) )
        {
            ExitGames.Client.Photon.Hashtable RoomProperties = PhotonNetwork.room.CustomProperties;

            float R = (float)RoomProperties[PLAYER_INK_COLOR_R_1P];
            float G = (float)RoomProperties[PLAYER_INK_COLOR_G_1P];
            float B = (float)RoomProperties[PLAYER_INK_COLOR_B_1P];

            Debug.Log( "room_inf_1P::" + R + ':' + G + ':' + B );

            R = (float)RoomProperties[PLAYER_INK_COLOR_R_2P];
            G = (float)RoomProperties[PLAYER_INK_COLOR_G_2P];
            B = (float)RoomProperties[PLAYER_INK_COLOR_B_2P];

            Debug.Log( "room_inf_2P::" + R + ':' + G + ':' + B );

            Debug.Log( "MyID:" + m_photonView.PlayerId + " MasterID:" + PhotonNetwork.masterClient.ID );

            foreach( var pitem in PhotonNetwork.playerList )
            {
                Debug.Log( pitem.NickName + "::" + pitem.ID );
            }

            Debug.Log( "1P_Name:" + (string)RoomProperties[KEY_PLAYERNAME_1P] );
            Debug.Log( "2P_Name:" + (string)RoomProperties[KEY_PLAYERNAME_2P] );
            Debug.Log( "My_Name:" + MyName );
        }

        if( Input.GetKeyDown( KeyCode.G ) )
        {
            ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

            Debug.Log( "PlayerTypeState1P:" + (int)roomProperties[PLAYER_TYPE_STATE_1P] );
            Debug.Log( "PlayerTypeState2P:" + (int)roomProperties[PLAYER_TYPE_STATE_2P] );
            Debug.Log( "ColorState1p:" + (string)roomProperties[PLAYER_INK_COLOR_NAME_1P] );
        }
    }

    /// <summary>
    /// Re-reads every colour channel and name from the room, then refreshes the scene components in
    /// a coroutine.
    /// </summary>
    [PunRPC]
    private void ColorUserSelect_PunRPC( )
    {
        ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

        PlayerColor_1P_R = (float)roomProperties[PLAYER_INK_COLOR_R_1P];
        PlayerColor_1P_G = (float)roomProperties[PLAYER_INK_COLOR_G_1P];
        PlayerColor_1P_B = (float)roomProperties[PLAYER_INK_COLOR_B_1P];

        PlayerColor_2P_R = (float)roomProperties[PLAYER_INK_COLOR_R_2P];
        PlayerColor_2P_G = (float)roomProperties[PLAYER_INK_COLOR_G_2P];
        PlayerColor_2P_B = (float)roomProperties[PLAYER_INK_COLOR_B_2P];

        PlayerColorName_1P = (string)roomProperties[PLAYER_INK_COLOR_NAME_1P];
        PlayerColorName_2P = (string)roomProperties[PLAYER_INK_COLOR_NAME_2P];

        Debug.Log( "PunRPC" );

        StartCoroutine( ColorStateChangeCoroutine() );

    }

    private IEnumerator ColorStateChangeCoroutine( )
    {
        // Waits one frame and three further frame ends before touching any component.
        yield return null;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Debug.Log( "2R:" + PlayerColor_2P_R );
        Debug.Log( "2G:" + PlayerColor_2P_G );
        Debug.Log( "2B:" + PlayerColor_2P_B );

        // Each ScratchColorChange or ColorUpdate call reapplies the colours from the statics just
        // read. FindObjectOfType needs one instance of each type in the scene.
        FindObjectOfType<PlayerColorOmnibus>().ColorUpdate_F();
        FindObjectOfType<PlayerColorOmnibus>().ColorUpdate_S();



        FindObjectOfType<MainBattleSceneManager>().ScratchColorChange();
        FindObjectOfType<VoiceChatBtn>().ScratchColorChange();
        FindObjectOfType<BrushSizeOptionBtn>().ScratchColorChange();
        // Index 0 must exist. A second instance is optional, so its IndexOutOfRangeException is
        // caught and logged. FindObjectsOfType gives no fixed order, so an index is not tied to a
        // side.
        FindObjectsOfType<InkGaugeController>()[0].ScratchColorChange();
        
        try
        {
            FindObjectsOfType<InkGaugeController>()[1].ScratchColorChange();
        }
        catch( Exception e )
        {
            Debug.Log( e );
        }
        
        FindObjectsOfType<PlayerOperation>()[0].ScratchColorChange();
        
        try
        {
            FindObjectsOfType<PlayerOperation>()[1].ScratchColorChange();
        }
        catch( Exception e )
        {
            Debug.Log( e );
        }


        // Three more frame ends pass before the status and image components are refreshed.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;

        FindObjectsOfType<PlayerStatus>()[0].ScratchColorChange();
        
        try
        {
            FindObjectsOfType<PlayerStatus>()[1].ScratchColorChange();
        }
        catch( Exception e )
        {
            Debug.Log( e );
        }

        var images = FindObjectsOfType<PlayerCharaImage>();

        images[0].PlayerImageChange();
        try
        {
            images[1].PlayerImageChange();
        }
        catch( Exception e )
        {
            Debug.Log( e );
        }

        Debug.Log( "PlayerTypeState1P:" + (int)roomProperties[PLAYER_TYPE_STATE_1P] );
        Debug.Log( "PlayerTypeState2P:" + (int)roomProperties[PLAYER_TYPE_STATE_2P] );

        FindObjectOfType<ScratchCanvasStatus>().ScratchColorChange();

    }

    /// <summary>
    /// Rebuilds both player sprites from the room's image bytes and refreshes the image and status
    /// components. A side with no bytes in the room gets a null sprite.
    /// </summary>
    [PunRPC]
    private void PlayerImagechange( )
    {
        ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;
        byte[] data1 = (byte[])roomProperties[PLAYER_IMAGE_BYTE_1P];
        if( data1 != null )
        {
            int[] data_state1 = (int[])roomProperties[PLAYER_IMAGE_STATE_1P];
            // This cast requires the SIZE key, which Awake and OnMasterClientSwitched always write
            // together with the bytes.
            float data_size1 = (float)roomProperties[PLAYER_IMAGE_SIZE_1P];
            //前回作った画像を新しい画像に置き換える前に破棄する
            if( firstPlayerSprite != null )
            {
                Destroy( firstPlayerSprite.texture );
                Destroy( firstPlayerSprite );
            }
            // Missing or short dimensions, or dimensions that do not match the byte count, give a
            // null sprite.
            firstPlayerSprite = ( data_state1 != null && data_state1.Length >= 2 ) ? ByteArrayToSprite( data1, data_state1[0], data_state1[1] ) : null;
            firstPlayerSize = data_size1;
        }
        else
        {
            firstPlayerSprite = null;
        }


        var data2 = (byte[])roomProperties[PLAYER_IMAGE_BYTE_2P];
        if( data2 != null )
        {
            int[] data_state2 = (int[])roomProperties[PLAYER_IMAGE_STATE_2P];
            float data_size2 = (float)roomProperties[PLAYER_IMAGE_SIZE_2P];
            //前回作った画像を新しい画像に置き換える前に破棄する
            if( secondPlayerSprite != null )
            {
                Destroy( secondPlayerSprite.texture );
                Destroy( secondPlayerSprite );
            }
            secondPlayerSprite = ( data_state2 != null && data_state2.Length >= 2 ) ? ByteArrayToSprite( data2, data_state2[0], data_state2[1] ) : null;
            secondPlayerSize = data_size2;
        }
        else
        {
            secondPlayerSprite = null;
        }

        if( data1 != null )
        {
            Debug.Log( "data1P" + data1.Length );
        }
        if( data2 != null )
        {
            Debug.Log( "data2P" + data2.Length );
        }
        // Sprite refresh is applied to the first PlayerCharaImage found, and also to a second one
        // if it exists.
        var images = FindObjectsOfType<PlayerCharaImage>();
        images[0].PlayerImageChange();
        try
        {
            images[1].PlayerImageChange();
        }
        catch( Exception e )
        {
            Debug.Log( e );
        }


        FindObjectsOfType<PlayerStatus>()[0].ScratchColorChange();
        
        try
        {
            FindObjectsOfType<PlayerStatus>()[1].ScratchColorChange();
        }
        catch( Exception e )
        {
            Debug.Log( e );
        }
        Debug.Log( "PlayerTypeState1P:" + (int)roomProperties[PLAYER_TYPE_STATE_1P] );
        Debug.Log( "PlayerTypeState2P:" + (int)roomProperties[PLAYER_TYPE_STATE_2P] );

    }


    /// <summary>
    /// Copies the pixels' raw memory into a byte array. Color32 is 4 bytes (r, g, b, a), so 1024
    /// pixels become 4096 bytes. Null or empty input returns null, which PlayerImagechange treats
    /// as no image.
    /// </summary>
    private static byte[] Color32ArrayToByteArray( Color32[] colors )
    {
        if( colors == null || colors.Length == 0 )
            return null;

        int lengthOfColor32 = Marshal.SizeOf( typeof( Color32 ) );
        int length = lengthOfColor32 * colors.Length;
        byte[] bytes = new byte[length];

        GCHandle handle = default(GCHandle);
        try
        {
            // Pinning keeps the garbage collector from moving the array during the copy. The
            // finally block frees the handle even if the copy throws.
            handle = GCHandle.Alloc( colors, GCHandleType.Pinned );
            IntPtr ptr = handle.AddrOfPinnedObject();
            Marshal.Copy( ptr, bytes, 0, length );
        }
        finally
        {
            if( handle != default(GCHandle) )
                handle.Free();
        }

        return bytes;
    }
    /// <summary>
    /// Reverses Color32ArrayToByteArray. Data is rejected unless its length is exactly width ×
    /// height × 4, computed as a long so that large sizes cannot overflow int. For example, 128x128
    /// needs 65536 bytes.
    /// </summary>
    private Sprite ByteArrayToSprite( byte[] color32_bytedata, int w, int h )
    {
        if( color32_bytedata == null || w <= 0 || h <= 0 || (long)w * h * 4 != color32_bytedata.Length )
        {
            return null;
        }

        int pixelCount = color32_bytedata.Length / 4;
        int loop = pixelCount * 4;
        Color32[] color32s = new Color32[pixelCount];
        Debug.Log( "Length" + color32_bytedata.Length );
        Debug.Log( "num" + loop );
        // Each group of 4 bytes is read in r, g, b, a order, the same order
        // Color32ArrayToByteArray copied out.
        for( int i = 0; i < loop; i += 4 )
        {
            Color32 color32 = new Color32( color32_bytedata[i], color32_bytedata[i + 1], color32_bytedata[i + 2], color32_bytedata[i + 3] );
            color32s[i / 4] = color32;
        }

        // RGBA32 without mipmaps. SetPixels32 uses the same row order as GetPixels32, so the round
        // trip keeps the image upright.
        Texture2D texture = new Texture2D( w, h, TextureFormat.RGBA32, false );
        texture.SetPixels32( color32s );
        texture.Apply();


        // Pivot Vector2.zero puts the sprite's origin at its bottom-left corner.
        return Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), Vector2.zero );
    }



    #endregion

    #region Original function

    /// <summary>
    /// Waits for the frame end, clears MaxPlayerCompleted and reruns Start, which refreshes the RPC
    /// cache and schedules another PlayerImagechange while connected.
    /// </summary>
    private IEnumerator BoolWaitChange( )
    {
        yield return new WaitForEndOfFrame();

        MaxPlayerCompleted = false;
        Start();
    }

    #endregion
}

/*
 * Runs the battle scene's waiting, retry and spectator flow for a Photon room, holding its state
 * mostly in static VariableScripts fields. Start caches sibling components and sound sources,
 * counts clients whose NickName marks them as players, and sets up the cheering buttons for
 * gallery clients. Update watches the ready flags to swap waiting text for battle music, and it
 * refreshes the brush, cheer and retry displays. The retry button resets this client locally, and
 * on the master it raises galleryResetFlag_bool. That flag is streamed to gallery clients, which
 * run ResetGalleryStates and send FinishGalleryReset back to lower it again. Photon callbacks
 * handle player joins, player leaves, master switches, and the move back to scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/**
 * @brief RoomManager と同じ シーンを管理するコンポーネント
 * 待機画面に表示するUIを領域を
 */
public class MainBattleSceneManager : MonoBehaviour
{
	/// <summary>
	/// Display limit used by PlayerName_Update. A 14-character name shows only its first 10
	/// characters, and a 4-character name is shown whole.
	/// </summary>
	private const int MAXDISPLAYNAME = 10;  //最大表示名文字数
	/**
	 * @brief ボタンを押した時の連打防止クールタイム
	 */
	private const float MAXCOOLTIME = 5f;
	/**
	 * @brief ボタンを押した時の連打防止クールタイム格納配列
	 */
	private float[] coolTime = new float[2];

	/**
	 * @brief ボタン反応許可
	 */
	private bool[] isCheering = new bool[2];

	/**
	 * 試合開始待機テキスト
	 */
	[SerializeField] private TMP_Text waitingText;
	/**
	 * 1Pプレイヤー名テキスト
	 */
	[SerializeField] private TMP_Text mineText_1P;
	/**
	 * 2Pプレイヤー名テキスト
	 */
	[SerializeField] private TMP_Text mineText_2P;
	/**
	 * 1Pカラー名テキスト
	 */
	[SerializeField] private TMP_Text colorName_1P;
	/**
	 * 2Pカラー名テキスト
	 */
	[SerializeField] private TMP_Text colorName_2P;
	/**
	 * タイトルボタン
	 */
	[SerializeField] private GameObject titleBtn;
	/**
	 * 終了ボタン
	 */
	[SerializeField] private GameObject exitBtn;
	/**
	 * リトライボタン
	 */
	[SerializeField] private GameObject retryBtn;
	/**
	 * 待機シーンBGMを格納
	 */
	[SerializeField] private AudioClip waitingBGM;
	/**
	 * プレイ時のBGM
	 */
	[SerializeField] private AudioClip playingBGM;
	/**
	 * 1Pリトライ済み判定画像
	 */
	[SerializeField] private Image RetryImage_F;
	/**
	 * 2Pリトライ済み判定画像
	 */
	[SerializeField] private Image RetryImage_S;
	/**
	 * ゲーム進行管理スクリプト同期用PhotonView
	 */
	[SerializeField] private PhotonView variableScript_photonView;
	/**
	 * オプションキャンバス
	 */
	[SerializeField] private GameObject optionsObject;
	/**
	 * 設定完了待ち表示用負け背景
	 */
	[SerializeField] private GameObject settingOKBackground;
	/**
	 * 設定完了待ちテキスト
	 */
	[SerializeField] private GameObject settingOKText;
    /**
     * オプション消去時間
     */
    [SerializeField] private OptionSettingTime optionSettingTime;
    /**
     * 同期用photonView
     */
	[SerializeField] private PhotonView m_photonView;

	/**
	 * @brief 観賞モード中テキストオブジェクトの格納
	 */
	[SerializeField] private GameObject watchingText_obj;

	// ホワイトインク回復エフェクト
	[SerializeField] private GameObject[] healEffectObj_arr;

	// PublicStatus/BrushSize
	[SerializeField] private TMP_Text BrushSize_1P_txt;
	/// <summary>
	/// Update rewrites this text and its 1P partner every frame as "x " plus the brush size to one
	/// decimal. For example, 1.5 becomes "x 1.5".
	/// </summary>
	[SerializeField] private TMP_Text BrushSize_2P_txt;

	// Equipment/応援ボタンパネル
	[SerializeField] private GameObject[] cheeringBtns_obj;

	/// <summary>
	/// Update writes elements 0 and 1 every frame from CheeringCounter[0] and [1], so the array
	/// needs at least two entries.
	/// </summary>
	[SerializeField] private TMP_Text[] cheerCountText_txt;



	/**
	 * @brief プレイヤー特殊状態判別用フラグ
	 */
	private bool waitingTextUpdate;             //待機ウィンドウの表示用
	/// <summary>
	/// Dark gray set in Start. RetryImageUpdate applies it to the retry image of any player who has
	/// not retried.
	/// </summary>
	private Color offColor;
	private Color onColor;

	/**
	 * @brief 時間管理スクリプト格納用
	 */
	private TimeManager timeManager;
    /**
     * @brief ゲーム管理スクリプト格納用
     */
    private VariableScripts variableScripts;
    /**
	 * スライダーマネージャー
	 */
	private SliderManager sliderManager;
	/**
	 * SE格納用
	 */
	private AudioSource selectSE;
	/**
	 * BGM格納用
	 */
	private AudioSource BGM;
	/**
	 * リトライギャラリー拘束フラグ格納
	 */
	private bool galleryResetFlag_bool;
	/**
	 * マスターから最後に受け取ったリセットのフラグ
	 */
	private bool galleryResetReceived_bool;
	/**
	 * @brief プレイヤーキューブの中身を格納
	 */
	private List<PlayerStatus> PlayerStatus;
	/**
	 * イベントシステム
	 */
	private UnityEngine.EventSystems.EventSystem eventSystem;
	/**
	 * クリックした方のプレイヤーが切断したときの判定用
	 */
	private bool yourselfDisconnected_bool;

	// Equipment/応援ボタンパネル/CheeringBtns_1/2
	private List<Button> cheeringBtns_Btn;

	// Equipment/応援ボタンパネル/CheeringBtns_1/2/TopImage
	private List<Image> cheeringBtns_Image;

	// Equipment/応援ボタンパネル/CheeringBtns_1/2/
	private List<Animator> cheeringbtn_Anim;

	/**
	 * BrushSizeを応援ボタンによって変更する際の参照用
	 */
	private float originBrushSize_1P;
	private float originBrushSize_2P;



	// Use this for initialization
	void Start()
	{
		// waitingTextUpdate works as a latch. While it is false, Update performs the both-ready
		// actions once and then sets it to true.
		waitingTextUpdate = false;
		galleryResetFlag_bool = false;
		yourselfDisconnected_bool = false;

		offColor = new Color(0.3f, 0.3f, 0.3f);
		onColor = new Color(1f, 1f, 1f);

		// These components are expected on this same GameObject. TimeManager, VariableScripts and
		// SliderManager are all called later by the retry and reset paths.
		timeManager = GetComponent<TimeManager>();
		variableScripts = GetComponent<VariableScripts>();
		sliderManager = GetComponent<SliderManager>();
		selectSE = GameObject.Find("SoundObjects/SEObject").GetComponent<AudioSource>();
		BGM = GameObject.Find("SoundObjects/BGMObject").GetComponent<AudioSource>();

		// Counts clients whose NickName equals the player marker, which excludes gallery clients.
		// The waiting text is cleared only when exactly two players are already present.
		int p_num = 0;
		eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();

		//waitingテキスト
		//画面を開いた時点でプレイヤー2人が入室してる(名前が付いている)ならテキスト消す
		PhotonPlayer[] players = PhotonNetwork.playerList;
		foreach (PhotonPlayer player in players)
		{
			if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
			{
				p_num++;
			}
		}
		if (p_num == 2)
		{
			waitingText.text = "";
		}
		// Blanking these makes Update's empty-text check copy the current color names into them on
		// the next frame.
		colorName_1P.text = "";
		colorName_2P.text = "";

		// Gallery clients get the watching label and the cheering buttons. Players never build the
		// cheering lists.
		if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY)
		{
			watchingText_obj.SetActive(true);

			//観戦モードの場合
			//ColList初期化
			cheeringBtns_Btn = new List<Button>();
			cheeringBtns_Image = new List<Image>();
			cheeringbtn_Anim = new List<Animator>();
			//Colコンポネ参照
			foreach (GameObject each_obj in cheeringBtns_obj)
			{
				each_obj.SetActive(true);
				Debug.Log("cheeringbtn true.");
				cheeringBtns_Btn.Add(each_obj.GetComponent<Button>());
				// Every cheering button object needs a child named TopImage. If that child is
				// missing, Find returns null and reading .gameObject throws.
				cheeringBtns_Image.Add(each_obj.transform.Find("TopImage").gameObject.GetComponent<Image>());
				cheeringbtn_Anim.Add(each_obj.GetComponent<Animator>());
			}
			// A value of 0 hides both buttons, 1 keeps only the first button, and 2 keeps only the
			// second. Any other value leaves both visible. Cases 1 and 2 index the array directly,
			// so it needs at least two elements.
			switch (VariableScripts.CheerStatus_GALLERY)
			{
				case 0:
					foreach (GameObject each_obj in cheeringBtns_obj)
					{
						each_obj.SetActive(false);
					}
					break;
				case 1:
					cheeringBtns_obj[1].SetActive(false);
					break;
				case 2:
					cheeringBtns_obj[0].SetActive(false);
					break;
			}
		}
			// Starts the battle music right away when both players were already ready before this
			// scene opened.
			if (VariableScripts.StandByOK_bool_1P == true && VariableScripts.StandByOK_bool_2P == true)
		{
			BGM.clip = playingBGM;
			BGM.Play();
		}

		// With unlimited ink the healing effects have no use, so all of them are hidden.
		if(VariableScripts.InkLimited_bool == false)
		{
			foreach(var obj in healEffectObj_arr)
			{
				obj.SetActive(false);
			}
		}

	}

	/// <summary>
	///　プレイヤーキューブ配列に要素を代入
	/// </summary>
	public void GetPlayerCube()
	{
		// Rebuilds the list from scratch on each call. Only root objects of the active scene named
		// exactly "PlayerCube(Clone)" are collected.
		PlayerStatus = new List<PlayerStatus>();
		//インスタンス
		Scene s = new Scene();
		//現在のアクティブシーンを格納
		s = SceneManager.GetSceneByBuildIndex(SceneManager.GetActiveScene().buildIndex);

		//格納されたシーンのルートオブジェクトを取得し配列に格納する
		GameObject[] PlayerArr = s.GetRootGameObjects();

		foreach (GameObject children in PlayerArr)
		{
			//hierarchy上の名前がPlayerCube(Clone)なら
			if (children.name == "PlayerCube(Clone)")
			{
				//PlayerStatus(PlayCube)リストに格納
				this.PlayerStatus.Add(children.GetComponent<PlayerStatus>());
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		//Tキー押下でタイトルに戻る
		if (Input.GetKeyDown(KeyCode.T) || Input.GetKeyDown(KeyCode.Escape))
		{
			selectSE.Play();
			// T or Escape leaves the room. The scene change itself happens later, in OnLeftRoom.
			ClickedTitleBtn();
		}

		//Bキーでミュート状態変更
		if (Input.GetKeyDown(KeyCode.B))
		{
			// Runs the mute toggle as a coroutine on this component, so it stops if this object is
			// destroyed.
			StartCoroutine(BGM_SE_MuteManagement.MuteStateChange());
			Debug.Log("AudioSetting_Canvas.MixerChange()");
		}

		//プレイヤー入室時waitingTextを消す
		if (VariableScripts.StandByOK_bool_1P == true && VariableScripts.StandByOK_bool_2P == true)
		{
			// Runs once per transition to both-ready. ClickedRetryBtn and
			// OnPhotonPlayerDisconnected clear the latch so this block can run again in the next
			// round.
			if (waitingTextUpdate == false)
			{
				VariableScripts.MaxPlayerCompleted = true;
				waitingText.text = "";
				waitingTextUpdate = true;

				BGM.clip = playingBGM;
				BGM.Play();

				// Only player clients collect the cubes here. ClickedRetryBtn loops over
				// PlayerStatus, so on a player client it relies on this having run at least once.
				if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
				{
					//CubeのインスタンスをSyncするために呼び出す 
					GetPlayerCube();
				}

			}
		}

		//日時ごとにリトライ判別用画像の色を設定してあげる
		if (VariableScripts.GameFinish == true)
		{
			// Runs every frame while the game is finished, so a retry by either side shows up
			// without an event.
			RetryImageUpdate();
		}

		// Only the 1P text is tested, but both texts are filled. This repeats every frame for as
		// long as the 1P color name stays empty.
		if (colorName_1P.text == "")
		{
			colorName_1P.text = VariableScripts.PlayerColorName_1P;
			colorName_2P.text = VariableScripts.PlayerColorName_2P;
			Debug.Log("入ってないことを検知");
		}

		// The flag is set on gallery clients by OnPhotonSerializeView. ResetGalleryStates clears
		// it, so the reset runs once for each change sent by the master.
		if ((galleryResetFlag_bool == true) && (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY))
		{
			ResetGalleryStates();
		}

		// Ctrl+Shift+F writes both players' color names to the log.
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && (Input.GetKeyDown(KeyCode.F)))
		{
			Debug.Log("1P Color : " + VariableScripts.PlayerColorName_1P);
			Debug.Log("2P Color : " + VariableScripts.PlayerColorName_2P);
		}

		// A gallery client's Fire1 press sends a cheer for the side its CheerStatus_GALLERY
		// selects. A status of 0 sends nothing.
		if (PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY && Input.GetButtonDown("Fire1"))
		{
			switch (VariableScripts.CheerStatus_GALLERY)
			{
				case 0:
					break;
				case 1:
					ClickedCheeringBtn("1P");
					break;
				case 2:
					ClickedCheeringBtn("2P");
					break;
			}
		}
		// "N1" formats with one decimal place and group separators, so 2.25 displays as 2.3 or 2.2
		// depending on rounding. Values are read straight from the statics with no clamping.
		BrushSize_1P_txt.text = "x " + VariableScripts.BrushSize_1P.ToString("N1");
		BrushSize_2P_txt.text = "x " + VariableScripts.BrushSize_2P.ToString("N1");



		// 応援ボタンpanelの状態の更新部分
		cheerCountText_txt[0].text = VariableScripts.CheeringCounter[0].ToString();
		// The counters are owned by VariableScripts and are only displayed here.
		cheerCountText_txt[1].text = VariableScripts.CheeringCounter[1].ToString();
	}

	/// <summary>
	/// titleBtnが押されたときの処理
	/// </summary>
	public void ClickedTitleBtn()
	{
		selectSE.Play();
		// Leaving the room triggers OnLeftRoom, which loads scene 0.
		PhotonNetwork.LeaveRoom(true);
		Debug.Log("TItleBtn Clicked.");
	}

	/// <summary>
	/// exitBtnが押されたときの処理
	/// </summary>
	public void ClickedExitBtn()
	{
		selectSE.Play();
		// The flag must be set before Disconnect, because OnDisconnectedFromPhoton only quits the
		// application when it is true. Disabling the EventSystem blocks further UI clicks while
		// the disconnect completes.
		yourselfDisconnected_bool = true;		
		eventSystem.enabled = false;
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// retryオブジェクトボタン押下でリトライ状態を現在のプレイヤーに応じて更新
	/// リトライボタンが押されたときの処理
	/// </summary>
	public void ClickedRetryBtn()
	{
		selectSE.Play();
		// Clearing the latch lets Update switch back to the battle music once both players are
		// ready again.
		waitingTextUpdate = false;
		titleBtn.SetActive(false);
		exitBtn.SetActive(false);
		retryBtn.SetActive(false);
		settingOKText.SetActive(false);
		settingOKBackground.SetActive(false);

		// The master client acts as 1P and writes its statics directly. The other client sets its
		// own PlayerStatus_2P and asks the master, by RPC, to mark 2P as standing by.
		if (PhotonNetwork.isMasterClient)
		{
			VariableScripts.PlayerStatus_1P = true;
			VariableScripts.StandByOK_bool_1P = true;
		}
		else
		{
			VariableScripts.PlayerStatus_2P = true;
			variableScript_photonView.RPC("RPC_StandByOK_S_bool", PhotonTargets.MasterClient);
		}

		//ゲーム設定のリセット
		variableScripts.ResetFlag();
		timeManager.ResetValue();

		//Debug
		int count = 0;
		// Throws if PlayerStatus was never built on this client. See GetPlayerCube.
		foreach (var playerCube in PlayerStatus)
		{
			count++;
			Debug.Log("ステータスの数 : "+ count);
			//インクの種類を選択可能にする
			playerCube.ResetValue();
		}

		//インクの色状態のリセット（カラー選択可能にする・スライダーの色可変状態にする）
		sliderManager.ResetSlider();
		optionSettingTime.ResetTime();

		//スクラッチフラグがオンならスクラッチの再検知を可能にする
		VariableScripts.ScratchFlag = true;

		//プレイヤー2人が準備項目を決定していたら(準備完了ボタンを押していたら)ゲームを開始する
		if (VariableScripts.PlayerStatus_1P == true && VariableScripts.PlayerStatus_2P == true)
		{
			VariableScripts.CommunicationFlag = true;
		}

		if (VariableScripts.PlayerStatus_1P == false || VariableScripts.PlayerStatus_2P == false)
		{
			waitingText.text = "Waiting for Player...";
			BGM.clip = waitingBGM;
			BGM.Play();
		}

		// Only the master raises the gallery flag. OnPhotonSerializeView sends it to gallery
		// clients, and they answer with FinishGalleryReset.
		if (PhotonNetwork.isMasterClient == true)
		{
			galleryResetFlag_bool = true;
		}
	}

	///<summary>
	///プレイヤー準備完了ボタンの処理
	///プレイヤーの準備完了ボタンが押されたときの処理
	///</summary>
	public void ClickedSettingOKBtn()
	{
		// Same split as the retry button: the master marks 1P locally, and 2P marks itself and
		// also informs the master by RPC.
		if (PhotonNetwork.isMasterClient == true)
		{
			VariableScripts.PlayerSettingEnabled_1P = true;
		}
		else
		{
			variableScript_photonView.RPC("RPC_SetPlayer_StatesSecond", PhotonTargets.MasterClient, true);
			VariableScripts.PlayerSettingEnabled_2P = true;
		}

		//1Pが準備完了ボタンを押していないか2Pが準備完了ボタンを押していない場合
		if(VariableScripts.PlayerSettingEnabled_1P == false || VariableScripts.PlayerSettingEnabled_2P == false)
		{
			settingOKText.SetActive(true);
			settingOKBackground.SetActive(true);
		}

		//SE再生
		selectSE.Play();
	}
	
	/// <summary>
	/// ブラシサイズボタンが押されたときの処理
	/// </summary>
	public void ClickedBrushSizeBtn(float f)
	{
		// The master stores the value as 1P's size. The other client stores it as 2P's size and
		// also sends it to the master.
		if (PhotonNetwork.isMasterClient == true)
		{
			VariableScripts.BrushSize_1P = f;
		}
		else
		{
			variableScript_photonView.RPC("RPC_BrushSize_2P_Change", PhotonTargets.MasterClient, f);
			VariableScripts.BrushSize_2P = f;
		}
	}

	/// <summary>
	/// リトライした時の判別用オブジェクトの背景の色を変える
	/// </summary>
	void RetryImageUpdate()
	{
		//１Pと２Pのリトライ時オブジェクトの色を変える
		if (VariableScripts.Retry_1P)
		{
			// A new Color(r,g,b) is fully opaque, so a retried player's image shows its player
			// color at full strength.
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

	/// <summary>
	///Cheeringボタンを応答に送る
	///</summary>
	public void ClickedCheeringBtn(string playerID)
	{
		// Only "1P" and "2P" send a cheer to the master, and any other string is ignored.
		switch(playerID){
			case "1P":
				variableScript_photonView.RPC("Cheering", PhotonTargets.MasterClient, "1P");
				break;
			case "2P":
				variableScript_photonView.RPC("Cheering", PhotonTargets.MasterClient, "2P");
				break;
		}
	}

	//プレイヤーが入室したとき
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		// Only a joining player clears the waiting text, not a joining gallery client.
		if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
		{
			waitingText.text = "";
		}
	}

	//マスタークライアントが切り替わったとき
	void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		// Any master switch ends the match for this client. The force-exit flag is set before
		// leaving, and values are reset afterwards.
		TitleManager.ForceExitFlag_bool = true;
		ClickedTitleBtn();
		variableScripts.ResetValue();
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		//誰か抜けてもゲームを継続するがwaitingTextをもとに戻す(ちなみに00:00になるとゲーム終了判定になる)
		if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
		{
			// The departure of a player, but not of a gallery client, returns the scene to its
			// waiting state and rearms the both-ready latch.
			waitingText.text = "Waiting for Player...";
			waitingTextUpdate = false;
			settingOKText.SetActive(false);
			settingOKBackground.SetActive(false);


			ExitGames.Client.Photon.Hashtable hashRoomProperties = PhotonNetwork.room.CustomProperties;

			//2Pが抜けた時(2Pが抜けてMasterになるのを防止								(こちらが1P)
			if (PhotonNetwork.player != PhotonNetwork.masterClient && PhotonNetwork.player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
			{
				PhotonNetwork.SetMasterClient(PhotonNetwork.player);
				Debug.Log("2Pから1Pへ");
			}
			//1Pが抜けた時																(こちらが1Pに残る)
			else if(PhotonNetwork.player == PhotonNetwork.masterClient)
			{
				Debug.Log("1P継続");
				hashRoomProperties[VariableScripts.KEY_PLAYERNAME_2P] = "";	//2Pの名前をリセットする
				PhotonNetwork.room.SetCustomProperties(hashRoomProperties);
			}

			BGM.clip = waitingBGM;
			BGM.Play();

			// A gallery client counts the players still in the room. When none are left, it forces
			// an exit to the title.
			if(PhotonNetwork.playerName == VariableScripts.PLAYER_ATTRIBUTE_GALLERY){
				int count = 0;
				foreach(PhotonPlayer px in PhotonNetwork.playerList){
					if (px.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
					{
						count++;
					}
				}
				if(count == 0){
					TitleManager.ForceExitFlag_bool = true;
					ClickedTitleBtn();
				}
			}

			//上部名前テキストの更新
			PlayerName_Update();

			// Called after PlayerName_Update, so the name labels are refreshed before the values
			// are reset.
			variableScripts.ResetValue();
		}
		Debug.Log("player DisConnected.");
	}
	//ギャラリーリセットフラグを同期する処理
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// The writing side is the owner of this view. It streams the flag every serialization
		// tick, not only when the flag changes.
		if (stream.isWriting)
		{
			stream.SendNext(galleryResetFlag_bool);
		}
		else
		{
			//マスターの値が変わったときだけ反映し、リセット後に届いた同じtrueで再びリセットしない
			bool received = (bool)stream.ReceiveNext();
			// For example, if the received values run false, true, true, false, true, a reset is
			// triggered on the second and fifth values only.
			if (received != galleryResetReceived_bool) galleryResetFlag_bool = received;
			galleryResetReceived_bool = received;
		}
	}

	/// <summary>
	/// ギャラリーの全データリセット
	/// </summary>
	void ResetGalleryStates()
	{
		//プレイヤーキューブの属性をリセット
		GetPlayerCube();
		// Gallery clients rebuild the cube list here before resetting, because Update only builds
		// it on player clients.
		foreach (var playerCube in PlayerStatus)
		{
			//インクの種類を選択可能にする
			playerCube.ResetValue();
		}

		//ゲーム設定のリセット
		variableScripts.ResetFlag();
		timeManager.ResetValue();
		variableScripts.ResetFlag();
		timeManager.ResetValue();

		//インクの色状態のリセット（カラー選択可能にする・スライダーの色可変状態にする）
		sliderManager.ResetSlider();
		optionSettingTime.ResetTime();
		VariableScripts.ScratchFlag = true;

		settingOKText.SetActive(false);
		settingOKBackground.SetActive(false);

		// Tells the master to lower its flag. The master then streams false, so its next true
		// counts as a change.
		m_photonView.RPC("FinishGalleryReset", PhotonTargets.MasterClient);
		galleryResetFlag_bool = false;
	}

	/// <summary>
	/// Receives the gallery client's acknowledgement on the master.
	/// </summary>
	[PunRPC]
	void FinishGalleryReset()
	{
		galleryResetFlag_bool = false;
	}


	/// <summary>
	/// プレイヤーの名前を更新する
	/// </summary>
	public void PlayerName_Update()
	{
		// Both name keys must hold strings. A missing key casts to null, and reading Length on it
		// throws.
		ExitGames.Client.Photon.Hashtable hashProperties = PhotonNetwork.room.CustomProperties;

		string p1Name = (string)hashProperties[VariableScripts.KEY_PLAYERNAME_1P];
		string p2Name = (string)hashProperties[VariableScripts.KEY_PLAYERNAME_2P];

		int p1NameCount = MAXDISPLAYNAME;
		int p2NameCount = MAXDISPLAYNAME;

		// Clamps each count to the name's length so Substring stays in range. An empty 2P name, as
		// set on a player leaving, displays as "-  -".
		if(p1Name.Length < p1NameCount)
		{
			p1NameCount = p1Name.Length;
		}
		if(p2Name.Length < p2NameCount)
		{
			p2NameCount = p2Name.Length;
		}

		mineText_1P.text = "- " + p1Name.Substring(0, p1NameCount) + " -";
		mineText_2P.text = "- " + p2Name.Substring(0, p2NameCount) + " -";
	}


	/// <summary>
	/// Quits only when this client chose to exit. A disconnect from any other cause leaves the
	/// application running.
	/// </summary>
	void OnDisconnectedFromPhoton()
	{
		if (yourselfDisconnected_bool)
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Destroys the voice object found by that exact name, then loads build index 0.
	/// </summary>
	void OnLeftRoom()
	{
		Destroy(GameObject.Find("PUNVoiceManagerObject(Clone)"));
		SceneManager.LoadScene(0);
	}

    /// <summary>
    /// Runs on any room property change, whatever key changed, and refreshes both name labels.
    /// </summary>
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable i_propertiesThatChanged)
    {
     	Debug.Log("Master変更");

		//名前を更新する
		PlayerName_Update();
    }

    /// <summary>
    /// Lets another client trigger a name refresh on this one.
    /// </summary>
    [PunRPC]
	void UpdateName_PunRPC()
	{
		PlayerName_Update();
	}

	/// <summary>
	/// Copies the current color names into both labels on demand.
	/// </summary>
	public void ScratchColorChange()
	{
		colorName_1P.text = VariableScripts.PlayerColorName_1P;
		colorName_2P.text = VariableScripts.PlayerColorName_2P;
	}
}

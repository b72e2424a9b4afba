/*
 * Keeps a two-row brush-size selector in step with the shared sizes and colors of both players.
 * btnImageList must hold at least ten images: the first five for 1P and the next five for 2P, each
 * row ordered S, M, L, 2L, 3L. The float overload of BtnImageChange paints the slot matching a
 * size in that player's color and sets the rest of the row to offColor. A click sends the chosen
 * size to the master client by RPC, writes it locally and repaints the clicker's own row. Update
 * repaints the other player's row every frame from VariableScripts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BrushSizeOptionBtn : MonoBehaviour
{
	/// <summary>
	/// onColor and offColor are both white, so the Image overload leaves all of the first five
	/// images white whichever image is passed; player colors come only from color_F and color_S in
	/// the float overload.
	/// </summary>
	private Color onColor = new Color(1, 1, 1);
	private Color offColor = new Color(1, 1, 1);

	[SerializeField]
	private Image BrushSizeImage_S;

	[SerializeField]
	private Image BrushSizeImage_M;

	[SerializeField]
	private Image BrushSizeImage_L;

	[SerializeField]
	private Image BrushSizeImage_2L;
	
	[SerializeField]
	private Image BrushSizeImage_3L;

	//リモートプロシージャコール用
	[SerializeField]
	private PhotonView variableScript_photonView;

	//セレクトが選択されたときのSE
	[SerializeField]
	private AudioSource selectSE;

	/// <summary>
	/// Images per row; the Image overload loops over only the first BTNNUM entries, which is the 1P
	/// row.
	/// </summary>
	private const int BTNNUM = 5;

	/// <summary>
	/// These five sizes are also the switch cases; float cases compare by exact equality, so a
	/// shared size matching none of them leaves the images unchanged in every switch here.
	/// </summary>
	private const float BRUSHSIZE_S = 0.50f;

	private const float BRUSHSIZE_M = 0.75f;

	private const float BRUSHSIZE_L = 1.00f;

	private const float BRUSHSIZE_2L = 1.25f;

	private const float BRUSHSIZE_3L = 1.50f;

	//BrushSizeImageのButtonを格納するリスト
	[SerializeField]
	private List<Image> btnImageList;

	//BrushSizeを変更するためのボタンの集まり
	[SerializeField]
	private Button[] brushSizeBtn_arr;
	
	//生成されたかどうかを判定するための変数
	//trueになったら同じボタンが生成されないようにする
	//最初の1回目だけあればいいので最初だけtrueになる
	private bool update;

	/// <summary>
	/// Picks which row a click repaints and, negated, which row Update watches.
	/// </summary>
	private bool isMaster;

	/// <summary>
	/// monitoring_F makes Update repaint the 1P row from BrushSize_1P each frame, and monitoring_S
	/// the 2P row from BrushSize_2P; Update checks monitoring_F first, and every place that sets
	/// them makes exactly one true.
	/// </summary>
	private bool monitoring_F;

	private bool monitoring_S;

	/// <summary>
	/// color_F and color_S hold the 1P and 2P colors read from VariableScripts; they keep their
	/// default value until the first Update or ScratchColorChange reads them.
	/// </summary>
	private Color color_F;

	private Color color_S;
    // Start is called before the first frame update
    void Start()
    {
		// Leaving update false makes the first Update read the player colors and repaint both rows
		// once.
		update = false;

		// The master takes the 1P row and watches 2P; any other client takes the 2P row and
		// watches 1P.
		if(PhotonNetwork.isMasterClient)
		{
			monitoring_F = false;

			monitoring_S = true;

			isMaster = true;
		}

		else
		{
			monitoring_F = true;

			monitoring_S = false;

			isMaster = false;
		}

		// color_F and color_S still have their default value here; the first Update repaints both
		// rows after reading the real colors.
		switch(VariableScripts.BrushSize_1P)
		{
			case BRUSHSIZE_S:

				BtnImageChange(BrushSizeImage_S);

				BtnImageChange(BRUSHSIZE_S, true);

				break;

			case BRUSHSIZE_M:

				BtnImageChange(BrushSizeImage_M);

				BtnImageChange(BRUSHSIZE_M, true);

				break;

			case BRUSHSIZE_L:

				BtnImageChange(BrushSizeImage_L);

				BtnImageChange(BRUSHSIZE_L, true);

				break;

			case BRUSHSIZE_2L:

				BtnImageChange(BrushSizeImage_2L);

				BtnImageChange(BRUSHSIZE_2L, true);

				break;
			
			case BRUSHSIZE_3L:

				BtnImageChange(BrushSizeImage_3L);

				BtnImageChange(BRUSHSIZE_3L, true);

				break;
		}

		switch(VariableScripts.BrushSize_2P)
		{
			case BRUSHSIZE_S:

				BtnImageChange(BrushSizeImage_S);

				BtnImageChange(BRUSHSIZE_S, false);

				break;

			case BRUSHSIZE_M:

				BtnImageChange(BrushSizeImage_M);

				BtnImageChange(BRUSHSIZE_M, false);

				break;

			case BRUSHSIZE_L:

				BtnImageChange(BrushSizeImage_L);

				BtnImageChange(BRUSHSIZE_L, false);

				break;

			case BRUSHSIZE_2L:

				BtnImageChange(BrushSizeImage_2L);

				BtnImageChange(BRUSHSIZE_2L, false);

				break;
			
			case BRUSHSIZE_3L:

				BtnImageChange(BrushSizeImage_3L);

				BtnImageChange(BRUSHSIZE_3L, false);

				break;
		}
    }

    // Update is called once per frame
    void Update()
    {
		//ゲームが始まったらボタンを更新し、色を付ける
		if(!update)
		{
			color_F = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);

			color_S = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);

			// For BrushSize_1P = 0.75 (M) on the master, BtnImageChange(BrushSizeImage_M) whitens
			// the first five images, then the float overload paints index 1 in color_F and indices
			// 0, 2, 3 and 4 in offColor.
			switch(VariableScripts.BrushSize_1P)
			{
				case BRUSHSIZE_S:

					BtnImageChange(BrushSizeImage_S);

					// On a non-master client the flag is false, so this paints the 2P row instead;
					// the 2P switch below then overwrites that row from BrushSize_2P.
					BtnImageChange(BRUSHSIZE_S, PhotonNetwork.isMasterClient);

					break;

				case BRUSHSIZE_M:

					BtnImageChange(BrushSizeImage_M);

					BtnImageChange(BRUSHSIZE_M, PhotonNetwork.isMasterClient);

					break;

				case BRUSHSIZE_L:

					BtnImageChange(BrushSizeImage_L);

					BtnImageChange(BRUSHSIZE_L, PhotonNetwork.isMasterClient);

					break;

				case BRUSHSIZE_2L:

					BtnImageChange(BrushSizeImage_2L);

					BtnImageChange(BRUSHSIZE_2L, PhotonNetwork.isMasterClient);

					break;
			
				case BRUSHSIZE_3L:

					BtnImageChange(BrushSizeImage_3L);

					BtnImageChange(BRUSHSIZE_3L, PhotonNetwork.isMasterClient);

					break;
			}

			switch(VariableScripts.BrushSize_2P)
			{
				case BRUSHSIZE_S:

					BtnImageChange(BrushSizeImage_S);

					BtnImageChange(BRUSHSIZE_S, false);

					break;

				case BRUSHSIZE_M:

					BtnImageChange(BrushSizeImage_M);

					BtnImageChange(BRUSHSIZE_M, false);

					break;

				case BRUSHSIZE_L:

					BtnImageChange(BrushSizeImage_L);

					BtnImageChange(BRUSHSIZE_L, false);

					break;

				case BRUSHSIZE_2L:

					BtnImageChange(BrushSizeImage_2L);

					BtnImageChange(BRUSHSIZE_2L, false);

					break;
			
				case BRUSHSIZE_3L:

					BtnImageChange(BrushSizeImage_3L);

					BtnImageChange(BRUSHSIZE_3L, false);

					break;
			}

			//2Pの更新で白に戻った1Pのボタンに色を付け直す
			BtnImageChange(VariableScripts.BrushSize_1P, true);
			
			update = true;
		}

		// Every frame the watched row is repainted from the shared size. A non-master passes true
		// and repaints indices 0–4 in color_F, and the master passes false and repaints indices
		// 5–9 in color_S. A size changed on the other side therefore shows here with no click.
		if(monitoring_F)
		{
			BtnImageChange(VariableScripts.BrushSize_1P, !isMaster);
		}

		else if(monitoring_S)
		{
			BtnImageChange(VariableScripts.BrushSize_2P, !isMaster);
		}
    }

	/// <summary>
	/// The five Clicked methods do the same thing with their own f. Each sends the size to the
	/// master client by RPC (on the master this targets itself), writes it to this side's static,
	/// repaints this side's row and plays the select sound.
	/// </summary>
	public void ClickedBrushSizeBtn_S(float f)
	{
		if(PhotonNetwork.isMasterClient)
		{
			//サーバーへBrushSize_1P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_1P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_1P = f;

			BtnImageChange(VariableScripts.BrushSize_1P, isMaster);
		}

		else
		{
			//サーバーへBrushSize_2P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_2P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_2P = f;

			BtnImageChange(VariableScripts.BrushSize_2P, isMaster);
		}

		selectSE.Play();
	}

	public void ClickedBrushSizeBtn_M(float f)
	{
		if(PhotonNetwork.isMasterClient)
		{
			//サーバーへBrushSize_1P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_1P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_1P = f;

			BtnImageChange(VariableScripts.BrushSize_1P, isMaster);
		}

		else
		{
			//サーバーへBrushSize_2P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_2P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_2P = f;

			BtnImageChange(VariableScripts.BrushSize_2P, isMaster);
		}

		selectSE.Play();
	}

	public void ClickedBrushSizeBtn_L(float f)
	{
		if(PhotonNetwork.isMasterClient)
		{
			//サーバーへBrushSize_1P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_1P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_1P = f;

			BtnImageChange(VariableScripts.BrushSize_1P, isMaster);
		}

		else
		{
			//サーバーへBrushSize_2P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_2P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_2P = f;

			BtnImageChange(VariableScripts.BrushSize_2P, isMaster);
		}

		selectSE.Play();
	}

	public void ClickedBrushSizeBtn_2L(float f)
	{
		if(PhotonNetwork.isMasterClient)
		{
			//サーバーへBrushSize_1P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_1P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_1P = f;

			BtnImageChange(VariableScripts.BrushSize_1P, isMaster);
		}

		else
		{
			//サーバーへBrushSize_2P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_2P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_2P = f;

			BtnImageChange(VariableScripts.BrushSize_2P, isMaster);
		}

		selectSE.Play();
	}

	public void ClickedBrushSizeBtn_3L(float f)
	{
		if(PhotonNetwork.isMasterClient)
		{
			//サーバーへBrushSize_1P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_1P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_1P = f;

			BtnImageChange(VariableScripts.BrushSize_1P, isMaster);
		}

		else
		{
			//サーバーへBrushSize_2P_Changeを呼んでと送信
			variableScript_photonView.RPC("RPC_BrushSize_2P_Change", PhotonTargets.MasterClient, f);

			//ローカルで自分の変えたBrushSizeを反映
			VariableScripts.BrushSize_2P = f;

			BtnImageChange(VariableScripts.BrushSize_2P, isMaster);
		}

		selectSE.Play();
	}

	/// <summary>
	/// Resets the first BTNNUM images: the one equal to image gets onColor and the rest get
	/// offColor; indices 5–9 are never touched.
	/// </summary>
	public void BtnImageChange(Image image)
	{
		for(int i = 0; i < BTNNUM; i++)
		{
			if(btnImageList[i] == image)
			{
				btnImageList[i].color = onColor;
			}
			
			else
			{
				btnImageList[i].color = offColor;
			}
		}
	}

	/// <summary>
	/// Maps a size to its slot, from S at 0 to 3L at 4, and paints one whole row. With
	/// isMasterClient true it uses indices 0–4 and color_F, otherwise indices 5–9 and color_S. The
	/// chosen slot is colored and the other four get offColor, and a size that matches no case
	/// changes nothing.
	/// </summary>
	private void BtnImageChange(float brushSize, bool isMasterClient)
	{
		switch(brushSize)
		{
			case BRUSHSIZE_S:

				if(isMasterClient)
				{
					btnImageList[0].color = color_F;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;
				}

				else
				{
					btnImageList[5].color = color_S;

					btnImageList[6].color = offColor;

					btnImageList[7].color = offColor;

					btnImageList[8].color = offColor;

					btnImageList[9].color = offColor;
				}

				break;

			case BRUSHSIZE_M:

				if(isMasterClient)
				{
					btnImageList[0].color = offColor;

					btnImageList[1].color = color_F;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;
				}

				else
				{
					btnImageList[5].color = offColor;

					btnImageList[6].color = color_S;

					btnImageList[7].color = offColor;

					btnImageList[8].color = offColor;

					btnImageList[9].color = offColor;
				}

				break;

			case BRUSHSIZE_L:

				if(isMasterClient)
				{
					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = color_F;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;
				}

				else
				{
					btnImageList[5].color = offColor;

					btnImageList[6].color = offColor;

					btnImageList[7].color = color_S;

					btnImageList[8].color = offColor;

					btnImageList[9].color = offColor;
				}

				break;

			case BRUSHSIZE_2L:

				if(isMasterClient)
				{
					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = color_F;

					btnImageList[4].color = offColor;
				}

				else
				{
					btnImageList[5].color = offColor;

					btnImageList[6].color = offColor;

					btnImageList[7].color = offColor;

					btnImageList[8].color = color_S;

					btnImageList[9].color = offColor;
				}

				break;
				
			case BRUSHSIZE_3L:

				if(isMasterClient)
				{
					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = color_F;
				}

				else
				{
					btnImageList[5].color = offColor;

					btnImageList[6].color = offColor;

					btnImageList[7].color = offColor;

					btnImageList[8].color = offColor;

					btnImageList[9].color = color_S;
				}

				break;
		}
	}

	/// <summary>
	/// When a joining player's NickName equals PLAYER_ATTRIBUTE_PLAYER, the 1P row is repainted in
	/// color_F from BrushSize_1P; the 2P row and the monitoring flags stay as they are.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer player)
    {
		//プレイヤー(サーバー以外)が参加してきたとき
		if(player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
		{
			switch(VariableScripts.BrushSize_1P)
			{
				case BRUSHSIZE_S:

					btnImageList[0].color = color_F;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;

					break;

				case BRUSHSIZE_M:

					btnImageList[0].color = offColor;

					btnImageList[1].color = color_F;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;

					break;

				case BRUSHSIZE_L:

					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = color_F;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;

					break;

				case BRUSHSIZE_2L:

					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = color_F;

					btnImageList[4].color = offColor;

					break;
				
				case BRUSHSIZE_3L:

					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = color_F;

					break;
			}   
		}
    }

	/// <summary>
	/// Only on the master, this fixes the watched row to 2P, paints the 1P row from BrushSize_1P
	/// and sets isMaster. On the first enable it runs before Start, so color_F still holds its
	/// default then; on a non-master it does nothing.
	/// </summary>
	void OnEnable()
	{
		//サーバーの待機シーンでだけ通る
		if(PhotonNetwork.isMasterClient)
		{
			monitoring_F = false;

			monitoring_S = true;
			//サーバーのみ通る場所　初期化など
			switch(VariableScripts.BrushSize_1P)
			{
				case BRUSHSIZE_S:

					btnImageList[0].color = color_F;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;

					break;

				case BRUSHSIZE_M:

					btnImageList[0].color = offColor;

					btnImageList[1].color = color_F;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;

					break;

				case BRUSHSIZE_L:

					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = color_F;

					btnImageList[3].color = offColor;

					btnImageList[4].color = offColor;

					break;

				case BRUSHSIZE_2L:

					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = color_F;

					btnImageList[4].color = offColor;

					break;
				
				case BRUSHSIZE_3L:

					btnImageList[0].color = offColor;

					btnImageList[1].color = offColor;

					btnImageList[2].color = offColor;

					btnImageList[3].color = offColor;

					btnImageList[4].color = color_F;

					break;
			}

			isMaster = true;

			Debug.Log("YEAHHHHHH.");
		}
	}

	/// <summary>
	/// Runs its body only when a player whose NickName equals PLAYER_ATTRIBUTE_PLAYER leaves and
	/// this client is not yet isMaster. It then switches this client to the master side, watching
	/// the 2P row, without repainting.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
		//プレイヤーが抜けたときはサーバーが更新して反映したいのでここに記述
		//もしサーバーが抜けようとしているときは何もしない
		if(player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER && !isMaster)
		{
			//待機画面でサーバーは移動することがないためサーバーを1Pに固定
			monitoring_F = false;

			monitoring_S = true;

			isMaster = true;
		}
    }

	/// <summary>
	/// Re-reads both player colors and repaints both rows in the same order as the first Update:
	/// the 1P switch, then the 2P switch, then the 1P row again, because each call to the Image
	/// overload whitens indices 0–4.
	/// </summary>
	public void ScratchColorChange()
	{
		color_F = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);

		color_S = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);

		switch(VariableScripts.BrushSize_1P)
		{
			case BRUSHSIZE_S:

				BtnImageChange(BrushSizeImage_S);

				BtnImageChange(BRUSHSIZE_S, PhotonNetwork.isMasterClient);

				break;

			case BRUSHSIZE_M:

				BtnImageChange(BrushSizeImage_M);

				BtnImageChange(BRUSHSIZE_M, PhotonNetwork.isMasterClient);

				break;

			case BRUSHSIZE_L:

				BtnImageChange(BrushSizeImage_L);

				BtnImageChange(BRUSHSIZE_L, PhotonNetwork.isMasterClient);

				break;

			case BRUSHSIZE_2L:

				BtnImageChange(BrushSizeImage_2L);

				BtnImageChange(BRUSHSIZE_2L, PhotonNetwork.isMasterClient);

				break;
			
			case BRUSHSIZE_3L:

				BtnImageChange(BrushSizeImage_3L);

				BtnImageChange(BRUSHSIZE_3L, PhotonNetwork.isMasterClient);

				break;
		}

		switch(VariableScripts.BrushSize_2P)
		{
			case BRUSHSIZE_S:

				BtnImageChange(BrushSizeImage_S);

				BtnImageChange(BRUSHSIZE_S, false);

				break;

			case BRUSHSIZE_M:

				BtnImageChange(BrushSizeImage_M);

				BtnImageChange(BRUSHSIZE_M, false);

				break;

			case BRUSHSIZE_L:

				BtnImageChange(BrushSizeImage_L);

				BtnImageChange(BRUSHSIZE_L, false);

				break;

			case BRUSHSIZE_2L:

				BtnImageChange(BrushSizeImage_2L);

				BtnImageChange(BRUSHSIZE_2L, false);

				break;
		
			case BRUSHSIZE_3L:

				BtnImageChange(BrushSizeImage_3L);

				BtnImageChange(BRUSHSIZE_3L, false);

				break;
		}

		//2Pの更新で白に戻った1Pのボタンに色を付け直す
		BtnImageChange(VariableScripts.BrushSize_1P, true);
	}
}

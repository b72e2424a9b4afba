/*
 * Shows a live debug readout that Ctrl+D toggles. Update watches the key combination and flips
 * debugFlag and debugCanvas.enabled together. Then, on every frame, it either rebuilds debugText
 * from the shared static fields of VariableScripts, the master-client status, both voice-chat
 * states and the playing BGM clip name, or empties it.
 */
using UnityEngine;
using TMPro;

public class DebugManager : MonoBehaviour
{
	//Debugのオンオフをゲーム開始から終了までにできるフラグ
	private bool debugFlag;

	[SerializeField]
	private Canvas debugCanvas;

	[SerializeField]
	private TMP_Text debugText;

	[SerializeField]
	private VoiceChatManager voiceChatManager;

	//ゲーム中に再生されているBGMを確認するために使う
	[SerializeField]
	private AudioSource BGM;

    //発言者監視用
    private GameObject[] voiceChatObjectList;

    // Start is called before the first frame update
    void Start()
    {
		// Start leaves debugCanvas as the scene set it, so the canvas keeps that state until the
		// first Ctrl+D, while the text is emptied every frame as long as the flag is false.
		debugFlag = false;

        voiceChatObjectList = GameObject.FindGameObjectsWithTag("VoiceObject");
    }

    // Update is called once per frame
    void Update()
    {
		//ctrl + d で表示を変更
		if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.D))
		{
			// GetKey checks that left Ctrl is held, and GetKeyDown is true only on the frame D
			// goes down, so each press toggles once rather than on every held frame.
			if(debugFlag)
			{
				debugCanvas.enabled = false;

				//falseにする
				debugFlag = false;
			}

			else
			{
				debugCanvas.enabled = true;

				//trueにする
				debugFlag = true;
			}
		}

		// This check runs every frame, so while the flag is on the readout follows the shared
		// values with no separate refresh step.
		if(debugFlag)
		{
			DebugTextEnabled();
		}

		else
		{
			DebugTextDisEnabled();
		}
    }

	/// <summary>
	/// Builds one labelled line per value, joined by newlines, and replaces the whole text on each
	/// call.
	/// </summary>
	private void DebugTextEnabled()
	{
		string voiceFlag_Master = voiceChatManager.VoiceChatStates_F().ToString();

		string voiceFlag_Second = voiceChatManager.VoiceChatStates_S().ToString();

		// N1 and N2 format the times and ratios with one and two decimal places; each ratio
		// divides that side's count by MaxPixel.
		debugText.text = "Your Master? : " + PhotonNetwork.isMasterClient.ToString() + 
							"\nScratchFlag : " + VariableScripts.ScratchFlag.ToString() + 
							"\nMaxPlayerCompleted : " + VariableScripts.MaxPlayerCompleted.ToString() +
							"\nGameStart : " + VariableScripts.GameStart.ToString() +
							"\nPlayerSetPosition : " + VariableScripts.PlayerSetPosition.ToString() + 
							"\nResetStage : " + VariableScripts.ResetStage.ToString() +
							"\nGameTime : " + VariableScripts.GameTime.ToString("N1") +
							"\nCountdownTime : " + VariableScripts.CountDownTime.ToString("N1") +
							"\nBlue : " + VariableScripts.Value_1P.ToString() +
							"\nRed : " + VariableScripts.Value_2P.ToString() +
							"\nMaxPixel : " + VariableScripts.MaxPixel.ToString() +
							"\nRatio_B : " + (VariableScripts.Value_1P / VariableScripts.MaxPixel).ToString("N2") +
							"\nRatio_R : " + (VariableScripts.Value_2P / VariableScripts.MaxPixel).ToString("N2") +
							"\nPlayerStatus_1P : " + VariableScripts.PlayerStatus_1P.ToString() +
							"\nPlayerStatus_2P : " + VariableScripts.PlayerStatus_2P.ToString() +
							"\nCommunicationflag : " + VariableScripts.CommunicationFlag.ToString() +
							"\nPlayerSetPos_1P : " + VariableScripts.PlayerSetPos_1P.ToString() +
							"\nPlayerSetPos_2P : " + VariableScripts.PlayerSetPos_2P.ToString() +
							"\nBrushSize_1P : " + VariableScripts.BrushSize_1P.ToString() +
							"\nBrushSize_2P : " + VariableScripts.BrushSize_2P.ToString() +
							"\nF_VoiceChat : " + voiceFlag_Master +
							"\nS_VoiceChat : " + voiceFlag_Second +
							"\nGoal_F : " + VariableScripts.PlayerGoal_1P.ToString() +
							"\nGoal_S : " + VariableScripts.PlayerGoal_2P.ToString() +
							"\nStandBy1P : " +  VariableScripts.StandByOK_bool_1P.ToString() +
							"\nStandBy2P : " +  VariableScripts.StandByOK_bool_2P.ToString() +
							"\nPlayingBGM : " + BGM.clip.name.ToString() +
							"\nInk_1P : " + VariableScripts.InkAmount_1P_int.ToString() +
							"\nInk_2P : " + VariableScripts.InkAmount_2P_int.ToString() +
							"\nRePaintEnabled : " + VariableScripts.RePaintObjCreateEnabled_bool.ToString() +
							"\nColorInfinited : " + VariableScripts.InkLimited_bool.ToString() +
							"\nPlayerCollision : " + VariableScripts.PlayerCollision_bool.ToString() +
							"\nCountDown : " + VariableScripts.CountDown_bool.ToString();
	}

	private void DebugTextDisEnabled()
	{
		// Emptying the text each frame keeps old values from showing if the canvas is enabled
		// while the flag is off.
		debugText.text = "";
	}

    void OnPhotonPlayerConnected()
    {
    }
}

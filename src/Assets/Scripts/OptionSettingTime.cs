/*
 * Counts down a settings time limit shown on the TMP_Text of this object. Time passes only while
 * the option canvas is enabled and the option object is active. When the count falls to 0.5 or
 * below, it clicks the OK button in code and restarts. ResetTime and a player leaving also restart
 * it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OptionSettingTime : MonoBehaviour
{
    /// <summary>
    /// The countdown fires once it reaches 0.5, so the period is 30.5 − 0.5 = 30 seconds of active
    /// time.
    /// </summary>
    private const float COUNTTIME = 30.5f;

    [SerializeField] private Canvas optionCanvas;
    [SerializeField] private GameObject optionObj;
    [SerializeField] private Button OKBtn;

    
    private float time;
    private TMP_Text optionTimeText;


    // Start is called before the first frame update
    void Start()
    {
        time = COUNTTIME;
        optionTimeText = this.GetComponent<TMP_Text>();
        optionTimeText.text = time.ToString("N0");
    }

    // Update is called once per frame
    void Update()
    {
        // While the options are hidden, the count pauses rather than resets.
        if(optionCanvas.enabled == true && optionObj.activeSelf)
        {
            time -= Time.deltaTime;
            optionTimeText.text = time.ToString("N0");

            //カウントが0以下になったら強制的に準備完了
            if(time <= 0.5f)
            {
                // Invoke runs every listener registered on the button, just as a user click would.
                OKBtn.onClick.Invoke();
                time = COUNTTIME;
                optionTimeText.text = time.ToString("N0");
            }
        }
    }

    /// <summary>
    /// Requires Start to have run, because optionTimeText is fetched there.
    /// </summary>
    public void ResetTime()
    {
        time = COUNTTIME;
        optionTimeText.text = time.ToString("N0");
    }

    /// <summary>
    /// Only a departing player restarts the count, not a departing gallery client.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if (player.NickName == VariableScripts.PLAYER_ATTRIBUTE_PLAYER)
		{
            ResetTime();
        }
    }
}

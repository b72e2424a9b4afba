/*
 * Shows one player's ink amount on a slider and a number, and tints the gauge with that player's
 * color read from the static VariableScripts values. Start sets the color and the first display,
 * and Update refreshes it every frame. When VariableScripts.InkLimited_bool is false, the number
 * is blanked and an infinity image is shown instead. A color that is still all zero is retried
 * each frame. ScratchColorChange lets other code re-read the color on demand.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InkGaugeController : MonoBehaviour
{
    [SerializeField] private Slider thisSlider;
    [SerializeField] private Image thisGaugeImage;
    [SerializeField] private TMP_Text thisText;
    /// <summary>
    /// Selects which player's static values are read. Only 1 and 2 are handled, and any other value
    /// leaves the color, slider and text untouched.
    /// </summary>
    [SerializeField] private int playerID;
    [SerializeField] private Image infinityImage;

    /// <summary>
    /// Stays at its default (0,0,0,0) until a case for player 1 or 2 assigns it.
    /// </summary>
    private Color thisColor;


    void Start()
    {
        switch (playerID)
        {
            case 1:
                thisColor = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                thisGaugeImage.color = thisColor;
                break;
            case 2:
                thisColor = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                thisGaugeImage.color = thisColor;
                break;
            default:
                break;
        }

        // Limited ink shows the live amount. Unlimited ink blanks the number and shows the
        // infinity image in its place.
        if(VariableScripts.InkLimited_bool == true)
        {
            SliderUpdate();
        }
        else
        {
            thisText.text = "";
            infinityImage.enabled = true;
        }
    }

    void Update()
    {
        if(VariableScripts.InkLimited_bool == true)
        {
            SliderUpdate();
            // The enabled checks make the image switch happen only on the frame the ink mode
            // changes, not every frame.
            if (infinityImage.enabled == true)
            {
                infinityImage.enabled = false;
            }
        }
        else
        {
            if(infinityImage.enabled == false)
            {
                thisText.text = "";
                infinityImage.enabled = true;
            }
        }

        //色が1度も変わってないなら色を設定する
        if (thisColor == Color.black){
            // new Color(r,g,b) always has alpha 1, so thisColor equals Color.black exactly when
            // all three stored components were zero. For example, if Start ran before the player
            // color arrived and read (0,0,0), this block retries every frame until nonzero values
            // appear.
            switch (playerID){
                case 1:
                    thisColor = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                    thisGaugeImage.color = thisColor;
                    break;
                case 2:
                    thisColor = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                    thisGaugeImage.color = thisColor;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Copies the integer ink amount to both the slider and the label. For example, an amount of 42
    /// sets the slider value to 42 and the text to "42". The slider clamps the value to its own min
    /// and max range.
    /// </summary>
    private void SliderUpdate()
    {
        switch (playerID)
        {
            case 1:
                thisSlider.value = VariableScripts.InkAmount_1P_int;
                thisText.text = VariableScripts.InkAmount_1P_int.ToString();
                break;
            case 2:
                thisSlider.value = VariableScripts.InkAmount_2P_int;
                thisText.text = VariableScripts.InkAmount_2P_int.ToString();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same color assignment as Start, for callers that change the player color after the scene has
    /// begun.
    /// </summary>
    public void ScratchColorChange()
    {
        switch (playerID)
        {
            case 1:
                thisColor = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                thisGaugeImage.color = thisColor;
                break;
            case 2:
                thisColor = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                thisGaugeImage.color = thisColor;
                break;
            default:
                break;
        }
    }
}

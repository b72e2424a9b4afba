/*
 * Tints two sets of UI images with the 1P and 2P colors stored in VariableScripts. An image named
 * exactly "TopImage" gets alpha 0.8, and any other image is fully opaque. Update applies the
 * colors once on the first frame, after which a latch stops it. ColorUpdate_F and ColorUpdate_S
 * re-apply one side's colors when other code calls them.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerColorOmnibus : MonoBehaviour
{
    [SerializeField] private Image[] playerColor_F;
    [SerializeField] private Image[] playerColor_S;

    /// <summary>
    /// A latch that stays true after the first Update, so later color changes need an explicit
    /// ColorUpdate call.
    /// </summary>
    private bool update;

    // Start is called before the first frame update
    void Start()
    {
        update = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(update == false)
        {
            foreach (var imageObj in playerColor_F)
            {
                // The match is on the GameObject name, so a renamed top image would be drawn fully
                // opaque.
                if(imageObj.name == "TopImage")
                {
                    imageObj.color = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B, 0.8f);
                }
                else
                {
                    imageObj.color = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                }
            }

            foreach (var imageObj in playerColor_S)
            {
                if(imageObj.name == "TopImage")
                {
                    imageObj.color = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B, 0.8f);
                }
                else
                {
                    imageObj.color = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                }
            }
            update = true;
        }
    }

    /// <summary>
    /// Re-reads the 1P color each call. For example, a stored color of (1, 0, 0) gives a TopImage
    /// alpha 0.8 red and the other images solid red.
    /// </summary>
    public void ColorUpdate_F()
    {
        foreach (var imageObj in playerColor_F)
        {
            if(imageObj.name == "TopImage")
            {
                imageObj.color = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B, 0.8f);
            }
            else
            {
                imageObj.color = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
            }
        }
    }
    /// <summary>
    /// Same as ColorUpdate_F, but for the 2P images and the 2P color.
    /// </summary>
    public void ColorUpdate_S()
    {
        foreach (var imageObj in playerColor_S)
        {
            if(imageObj.name == "TopImage")
            {
                imageObj.color = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B, 0.8f);
            }
            else
            {
                imageObj.color = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
            }
        }
    }
}

/*
 * Holds a player's camera and colour, and sets the colour from the shared RGB settings for 1P or
 * 2P.
 */
using UnityEngine;

/// <summary>
/// プレイヤーキューブの操作
/// </summary>
public class PlayerOperation : MonoBehaviour
{
    public Camera PlayerCamera;    //プレイヤーを映すカメラ
    public Color m_Color;          //プレイヤーの色

    //For ScratchMode
    public void ScratchColorChange()
    {
        // The number comes from the view on the same object; any other number keeps the current
        // colour.
        switch (GetComponent<PhotonView>().PlayerId)
        {
            case 1:
                m_Color = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
                break;
            case 2:
                m_Color = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
                break;
        }
    }
}

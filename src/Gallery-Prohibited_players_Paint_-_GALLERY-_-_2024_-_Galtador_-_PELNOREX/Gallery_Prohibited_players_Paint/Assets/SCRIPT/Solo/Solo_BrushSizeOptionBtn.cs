/*
 * Keeps the brush-size buttons for both players coloured to show each player's current size. Start
 * reads VariableScripts.BrushSize_1P and BrushSize_2P and colours their rows. Update then watches
 * those static values and recolours a row whenever one changes, wherever the change came from.
 * BtnImageChange paints the chosen button of a row in that player's colour and the other four in
 * offColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Solo_BrushSizeOptionBtn : MonoBehaviour
{
    [SerializeField] Image BrushSizeImage_S;
    [SerializeField] Image BrushSizeImage_M;
    [SerializeField] Image BrushSizeImage_L;
    [SerializeField] Image BrushSizeImage_2L;
    [SerializeField] Image BrushSizeImage_3L;
    [SerializeField] PhotonView variableScript_photonView;
    [SerializeField] AudioSource selectSE;
    [SerializeField] List<Image> btnImageList;
    [SerializeField] Button[] brushSizeBtn_arr;

    private bool update;
    private bool isMaster;
    private bool monitoring_F;
    private bool monitoring_S;

    private Color color_F;
    private Color color_S;
    private Color onColor = new Color(1f, 1f, 1f); //色を変更する
    private Color offColor = new Color(1f, 1f, 1f); //色を変更する

    /// <summary>
    /// These are the last sizes drawn on the buttons; Update compares against them to spot a
    /// change.
    /// </summary>
    private float remember_BrushSize_1P;
    private float remember_BrushSize_2P;

    private const int BTNNUM = 3;

    /// <summary>
    /// The switches compare floats exactly, so only these five values select a button, and any
    /// other size leaves a row as it was.
    /// </summary>
    private const float BRUSHSIZE_S = 0.5f;
    private const float BRUSHSIZE_M = 0.75f;
    private const float BRUSHSIZE_L = 1f;
    private const float BRUSHSIZE_2L = 1.25f;
    private const float BRUSHSIZE_3L = 1.5f;

    void Start()
    {
        update = false;

        remember_BrushSize_1P = VariableScripts.BrushSize_1P;
        remember_BrushSize_2P = VariableScripts.BrushSize_2P;

        // A size equal to none of the five constants matches no case, and the 1P row keeps its
        // starting colours.
        switch (VariableScripts.BrushSize_1P)
        {
            case BRUSHSIZE_S: BtnImageChange(BRUSHSIZE_S, true); break;
            case BRUSHSIZE_M: BtnImageChange(BRUSHSIZE_M, true); break;
            case BRUSHSIZE_L: BtnImageChange(BRUSHSIZE_L, true); break;
            case BRUSHSIZE_2L: BtnImageChange(BRUSHSIZE_2L, true); break;
            case BRUSHSIZE_3L: BtnImageChange(BRUSHSIZE_3L, true); break;
        }

        switch (VariableScripts.BrushSize_2P)
        {
            case BRUSHSIZE_S: BtnImageChange(BRUSHSIZE_S, false); break;
            case BRUSHSIZE_M: BtnImageChange(BRUSHSIZE_M, false); break;
            case BRUSHSIZE_L: BtnImageChange(BRUSHSIZE_L, false); break;
            case BRUSHSIZE_2L: BtnImageChange(BRUSHSIZE_2L, false); break;
            case BRUSHSIZE_3L: BtnImageChange(BRUSHSIZE_3L, false); break;
        }

        remember_BrushSize_1P = VariableScripts.BrushSize_1P;
        remember_BrushSize_2P = VariableScripts.BrushSize_2P;
    }

    void Update()
    {
        // The else-if handles at most one player per frame: if both sizes change in the same
        // frame, 1P is redrawn now and 2P on the next frame.
        if (remember_BrushSize_1P != VariableScripts.BrushSize_1P)
        {
            remember_BrushSize_1P = VariableScripts.BrushSize_1P;
            BtnImageChange(VariableScripts.BrushSize_1P, true);
        }
        else if (remember_BrushSize_2P != VariableScripts.BrushSize_2P)
        {
            remember_BrushSize_2P = VariableScripts.BrushSize_2P;
            BtnImageChange(VariableScripts.BrushSize_2P, false);
        }
    }

    /// <summary>
    /// imPlayer selects the row. true uses btnImageList entries 0 to 4 (1P, sizes S to 3L) with the
    /// 1P colour, and false uses entries 5 to 9 with the 2P colour, so the list needs at least ten
    /// entries in that order.
    /// </summary>
    void BtnImageChange(float brushSize, bool imPlayer)
    {
        // The colours are rebuilt on every call, so a change to a player's stored colour shows at
        // that row's next redraw.
        color_F = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
        color_S = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);

        // For example, BtnImageChange(1.25f, false) paints entry 8 in the 2P colour and entries 5,
        // 6, 7 and 9 in offColor, leaving the 1P row untouched.
        switch (brushSize)
        {
            case BRUSHSIZE_S:
                if (imPlayer)
                {
                    btnImageList[0].color = color_F; btnImageList[1].color = offColor; btnImageList[2].color = offColor; btnImageList[3].color = offColor; btnImageList[4].color = offColor;
                }
                else
                {
                    btnImageList[5].color = color_S; btnImageList[6].color = offColor; btnImageList[7].color = offColor; btnImageList[8].color = offColor; btnImageList[9].color = offColor;
                };
                break;

            case BRUSHSIZE_M:
                if (imPlayer)
                {
                  btnImageList[0].color = offColor; btnImageList[1].color = color_F; btnImageList[2].color = offColor; btnImageList[3].color = offColor; btnImageList[4].color = offColor;
                }
                else
                {
                    btnImageList[5].color = offColor; btnImageList[6].color = color_S; btnImageList[7].color = offColor; btnImageList[8].color = offColor; btnImageList[9].color = offColor;
                };
                break;

            case BRUSHSIZE_L:
                if (imPlayer)
                {
                    btnImageList[0].color = offColor; btnImageList[1].color = offColor; btnImageList[2].color = color_F; btnImageList[3].color = offColor; btnImageList[4].color = offColor;
                }
                else
                {
                    btnImageList[5].color = offColor; btnImageList[6].color = offColor; btnImageList[7].color = color_S; btnImageList[8].color = offColor; btnImageList[9].color = offColor;
                };
                break;

            case BRUSHSIZE_2L:
                if (imPlayer)
                {
                    btnImageList[0].color = offColor; btnImageList[1].color = offColor; btnImageList[2].color = offColor; btnImageList[3].color = color_F; btnImageList[4].color = offColor;
                }
                else
                {
                    btnImageList[5].color = offColor; btnImageList[6].color = offColor; btnImageList[7].color = offColor; btnImageList[8].color = color_S; btnImageList[9].color = offColor;
                };
                break;

            case BRUSHSIZE_3L:
                if (imPlayer)
                {
                    btnImageList[0].color = offColor; btnImageList[1].color = offColor; btnImageList[2].color = offColor; btnImageList[3].color = offColor; btnImageList[4].color = color_F;
                }
                else
                {
                    btnImageList[5].color = offColor; btnImageList[6].color = offColor; btnImageList[7].color = offColor; btnImageList[8].color = offColor; btnImageList[9].color = color_S;
                };
                break;

            // A size outside the five constants changes no button.
            default: break;
        }
    }
}

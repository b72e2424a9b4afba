/*
 * Copies both players' shared RGB colours into the 1P and 2P ink materials.
 */
using UnityEngine;

/// <summary>
/// スクラッチキャンバスのインクの色
/// </summary>
public class ScratchCanvasStatus : MonoBehaviour
{
    [SerializeField] private Material inkMaterial_1P;  //1Pのインク
    [SerializeField] private Material inkMaterial_2P;  //2Pのインク

    //VariableScriptsの色をインクに設定する
    public void ScratchColorChange()
    {
        // The three-argument Color sets alpha to 1, and every renderer using these material assets
        // takes the new colour.
        inkMaterial_1P.color = new Color(VariableScripts.PlayerColor_1P_R, VariableScripts.PlayerColor_1P_G, VariableScripts.PlayerColor_1P_B);
        inkMaterial_2P.color = new Color(VariableScripts.PlayerColor_2P_R, VariableScripts.PlayerColor_2P_G, VariableScripts.PlayerColor_2P_B);
    }
}

/*
 * Drives the settings screen's option toggle buttons. Each click flips a static flag on
 * VariableScripts, colours that button's Image white for on or gray for off, and plays the click
 * sound. On Start the button colours are matched to the current flags, CPU level 1 is selected,
 * and the current ink flag is passed to Solo_PaintTheAreaManager.InkLimited_Update. The ink toggle
 * makes the same call after every click, so the paint-area manager follows the flag at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class GimicBtnManager : MonoBehaviour
{
    [SerializeField] AudioSource selectSE;                 //クリック時のSE再生用
    [SerializeField] Image repaintItemBtn_Image;           //リペイントアイテムの有効化ボタンのImage
    [SerializeField] Image inkLimitedBtn_Image;            //インク無制限のImage
    [SerializeField] Image playerCollisionBtn_Image;       //プレイヤーに当たり判定を付けるボタンのImage
    [SerializeField] Solo_PaintTheAreaManager solo_PaintTheAreaManager;
    [SerializeField] Image[] CPULevelBtn_Image_arr;        //CPU強さボタンのイメージ
    /// <summary>
    /// CPU levels 1 to 5 map to these speeds, which are written to
    /// VariableScripts.CPU_MoveSpeed_flo; level n gives 5 × n.
    /// </summary>
    private const float CPULEVEL_1 = 5f;
    private const float CPULEVEL_2 = 10f;
    private const float CPULEVEL_3 = 15f;
    private const float CPULEVEL_4 = 20f;
    private const float CPULEVEL_5 = 25f;
    private Color onColor = Color.white;    //色を変更する    
    private Color offColor = Color.gray;    //色を変更する    

    void Start()
    {
        Initialization();
    }

    void Update()
    {
        
    }

    private void Initialization()
    {
        // For each flag, only the pass whose value equals that flag touches its button, so each
        // button ends white when its flag is true and gray when false. For example, a true repaint
        // flag is skipped on the false pass and set to onColor on the true pass.
        bool[] onOff_Arr = { false, true };
        foreach (bool changeFlag in onOff_Arr) //trueの場合に青い枠表示、falseの場合灰色の枠表示
        {


            //ITEMボタン
            if (VariableScripts.RePaintObjCreateEnabled_bool == changeFlag)
            {
                if (changeFlag) { repaintItemBtn_Image.color = onColor; } else { repaintItemBtn_Image.color = offColor; }
            }
            //インク無制限
            if (VariableScripts.InkLimited_bool == changeFlag) { if (changeFlag) { inkLimitedBtn_Image.color = onColor; } else { inkLimitedBtn_Image.color = offColor; } }
            //プレイヤー当たり判定
            if (VariableScripts.PlayerCollision_bool == changeFlag) { if (changeFlag) { playerCollisionBtn_Image.color = onColor; } else { playerCollisionBtn_Image.color = offColor; } }
        }

        //CPU強さボタン, インク無制限有効化 最初のCPU強さを1に格納
        for (int i = 0; i < CPULevelBtn_Image_arr.Length; i++)
        {
            // The selection is reset to level 1 whatever speed was stored before: the first button
            // lights, the rest go gray, and the speed set just below matches it.
            if (i == 0) { CPULevelBtn_Image_arr[i].color = onColor; } else { CPULevelBtn_Image_arr[i].color = offColor; } //true / falseに基づき、対応したImage画像の色を変更する
        }
        VariableScripts.CPU_MoveSpeed_flo = CPULEVEL_1;

        solo_PaintTheAreaManager.InkLimited_Update(VariableScripts.InkLimited_bool);
    }

    public void ClickedRepaintItemEnableBtn()
    {
        VariableScripts.RePaintObjCreateEnabled_bool = !VariableScripts.RePaintObjCreateEnabled_bool;
        if (VariableScripts.RePaintObjCreateEnabled_bool)
        {
            repaintItemBtn_Image.color = onColor;
        }
        else
        {
            repaintItemBtn_Image.color = offColor;
        }

        selectSE.Play(); //SE再生
    }

    public void ClickedInkLimitedBtn()
    {
        VariableScripts.InkLimited_bool = !VariableScripts.InkLimited_bool;
        if (VariableScripts.InkLimited_bool)
        {
            inkLimitedBtn_Image.color = onColor;
        }
        else
        {
            inkLimitedBtn_Image.color = offColor;
        }
        // Unlike the other two toggles, this one also pushes the new ink state to the paint-area
        // manager straight away.
        solo_PaintTheAreaManager.InkLimited_Update(VariableScripts.InkLimited_bool);

        selectSE.Play(); //SE再生
    }

    public void ClickedCollisionBtn()
    {
        VariableScripts.PlayerCollision_bool = !VariableScripts.PlayerCollision_bool;
        if (VariableScripts.PlayerCollision_bool)
        {
            playerCollisionBtn_Image.color = onColor;
        }
        else
        {
            playerCollisionBtn_Image.color = offColor;
        }

        selectSE.Play(); //SE再生
    }

    /// <summary>
    /// level is the 1-based button number, and button level-1 is lit while all others go gray; for
    /// example, level 3 lights index 2 and sets speed 15. A level outside 1 to 5 lights no button
    /// and leaves the speed unchanged, because the switch has no default.
    /// </summary>
    public void ClickedCPULevelBtn(int level)
    { //ボタンの数字見て判断する
        for (int i = 0; i < CPULevelBtn_Image_arr.Length; ++i)
        {
            if (i == level - 1) { CPULevelBtn_Image_arr[i].color = onColor; } else { CPULevelBtn_Image_arr[i].color = offColor; } //クリック中のボタンのみ水色
        }

        switch (level)
        {
            case 1:
                VariableScripts.CPU_MoveSpeed_flo = CPULEVEL_1; break;
            case 2:
                VariableScripts.CPU_MoveSpeed_flo = CPULEVEL_2; break;
            case 3:
                VariableScripts.CPU_MoveSpeed_flo = CPULEVEL_3; break;
            case 4:
                VariableScripts.CPU_MoveSpeed_flo = CPULEVEL_4; break;
            case 5:
                VariableScripts.CPU_MoveSpeed_flo = CPULEVEL_5; break;
        }

        selectSE.Play(); //SE再生
    }
}

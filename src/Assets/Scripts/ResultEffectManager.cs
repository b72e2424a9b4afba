/*
 * Turns on the win, lose or draw effect object, and turns all three off to close them.
 */
using UnityEngine;

/// <summary>
/// リザルトの演出
/// </summary>
public class ResultEffectManager : MonoBehaviour
{
    [SerializeField] private GameObject winObject;
    [SerializeField] private GameObject loseObject;
    [SerializeField] private GameObject drawObject;

    //"win" "lose" "draw" の演出を表示する
    public void ShowResultObject(string result)
    {
        // Any other string turns nothing on, and showing one never hides another, so an earlier
        // effect stays active until CloseResultObject.
        switch (result)
        {
            case "win":
                winObject.SetActive(true);
                break;
            case "lose":
                loseObject.SetActive(true);
                break;
            case "draw":
                drawObject.SetActive(true);
                break;
        }
    }

    //全部の演出を消す
    public void CloseResultObject()
    {
        winObject.SetActive(false);
        loseObject.SetActive(false);
        drawObject.SetActive(false);
    }
}

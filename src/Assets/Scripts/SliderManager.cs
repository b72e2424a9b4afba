/*
 * Empties both players' paint sliders for the next round by setting each to its own minimum.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム中の塗り割合スライダー
/// </summary>
public class SliderManager : MonoBehaviour
{
    [SerializeField] private Slider SliderObject_1P;
    [SerializeField] private Slider SliderObject_2P;

    //次のラウンドのためにスライダーを空に戻す
    public void ResetSlider()
    {
        // Using minValue keeps this right for a range not starting at 0.
        SliderObject_1P.value = SliderObject_1P.minValue;
        SliderObject_2P.value = SliderObject_2P.minValue;
    }
}

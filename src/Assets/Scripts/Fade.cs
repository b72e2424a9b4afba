/*
 * Fades a full-screen image's alpha toward opaque or clear over a given time, one step per frame.
 * Each call stops any fade still running first, so the new fade starts from whatever alpha is
 * current.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面全体のフェード
/// </summary>
public class Fade : MonoBehaviour
{
    [SerializeField] private Image fadeImage;  //画面全体の画像

    //time秒かけて不透明にする
    public void FadeIn(float time)
    {
        StopAllCoroutines();
        StartCoroutine(FadeTo(1f, time));
    }

    //time秒かけて透明にする
    public void FadeOut(float time)
    {
        StopAllCoroutines();
        StartCoroutine(FadeTo(0f, time));
    }

    /// <summary>
    /// t / time passes 1 on the last step, which Lerp clamps, and the exact target is set after the
    /// loop; a time of 0 or less skips the loop and sets it at once.
    /// </summary>
    IEnumerator FadeTo(float alpha, float time)
    {
        float start = fadeImage.color.a;
        float t = 0f;
        while (t < time)
        {
            t += Time.deltaTime;
            Color c = fadeImage.color;
            fadeImage.color = new Color(c.r, c.g, c.b, Mathf.Lerp(start, alpha, t / time));
            yield return null;
        }
        fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, alpha);
    }
}

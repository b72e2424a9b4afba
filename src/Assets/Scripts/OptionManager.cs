using UnityEngine;

/// <summary>
/// オプション画面で選んだ内容を保持する
/// </summary>
public class OptionManager : MonoBehaviour
{
    /// <summary>
    /// プレイヤー色の選び方と色
    /// </summary>
    public class ColorSelect
    {
        public string mode = "";  //"user_select"なら自分で選んだ色
        public Color color = Color.black;
    }

    //---- PlayerImageSelect 0:Normal 1:Big 2:自分の画像 ----
    public static int PlayerImageSelect = 0;

    //自分の画像(PlayerImageSelectが2の時)
    public static Sprite PlayerImageSprite = null;

    //プレイヤー色の選択
    public static ColorSelect PlayerColorSelect = new ColorSelect();
}

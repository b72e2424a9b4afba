/*
 * Shows a player's chosen image on its cube, taking the sprite and scale from shared settings by
 * the view's player number.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プレイヤーキューブに自分の画像を表示する
/// </summary>
public class PlayerCharaImage : MonoBehaviour
{
    [SerializeField] private Image charaImage;         //プレイヤーの画像
    [SerializeField] private PhotonView m_photonView;  //プレイヤーキューブのPhotonView

    //PlayerIdに合わせてVariableScriptsの画像と大きさを表示する(画像が無ければそのまま)
    public void PlayerImageChange()
    {
        Sprite sprite = null;
        float size = 1f;

        // Player numbers other than 1 and 2 leave the sprite null.
        switch (m_photonView.PlayerId)
        {
            case 1:
                sprite = VariableScripts.firstPlayerSprite;
                size = VariableScripts.firstPlayerSize;
                break;
            case 2:
                sprite = VariableScripts.secondPlayerSprite;
                size = VariableScripts.secondPlayerSize;
                break;
        }

        // Without a sprite the image and its scale stay as they were; with a size of 2 the image
        // is scaled twice over on all three axes.
        if (sprite != null)
        {
            charaImage.sprite = sprite;
            charaImage.transform.localScale = new Vector3(size, size, size);
        }
    }
}

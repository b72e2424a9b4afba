using UnityEngine;

/// <summary>
/// タイトルシーンの管理(このコードにあるのはゲームシーンが使う所だけ)
/// </summary>
public class TitleManager : MonoBehaviour
{
    //ルームから強制的に退出させられた時にタイトルへ伝えるフラグ
    public static bool ForceExitFlag_bool = false;
}

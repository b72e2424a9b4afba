/*
 * Declares the two player kinds, numbered 1 and 2 to match 1P and 2P.
 */
using UnityEngine;

namespace GameScene
{
    /// <summary>
    /// スクラッチの管理(このコードにあるのはプレイヤーの種類だけ)
    /// </summary>
    public class ScratchManager : MonoBehaviour
    {
        public enum PlayerKind
        {
            Player1P = 1,
            Player2P = 2,
        }
    }
}

using UnityEngine;

/// <summary>
/// ソロプレイのプレイヤーキューブの操作
/// </summary>
public class Solo_PlayerOperation : MonoBehaviour
{
    public Color m_Color;   //プレイヤーの色
}

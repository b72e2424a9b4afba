using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 名前に使う言葉を集める
/// </summary>
public class PlayerNameManager : MonoBehaviour
{
    //選んだ言葉のリスト
    public static List<string> NameList = new List<string>();
}

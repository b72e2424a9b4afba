/// <summary>
/// シーンのビルド番号
/// </summary>
public enum SceneName
{
    TLL = 2,  //Trace Line
    PT = 3,   //Paint the Shape
}

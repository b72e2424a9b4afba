// Stand-in for iTween: a tween is a component on the object it moves; Stop() ends every running tween. Not the real product.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static void Stop()
    {
        foreach (var tween in FindObjectsOfType<iTween>()) Destroy(tween);
    }
}

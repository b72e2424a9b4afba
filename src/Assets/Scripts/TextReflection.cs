/*
 * Switches the result text's reflection effect object on or off.
 */
using UnityEngine;

/// <summary>
/// リザルトテキストの反射演出
/// </summary>
public class TextReflection : MonoBehaviour
{
    [SerializeField] private GameObject reflectionObject;  //反射のエフェクト

    public void ReflectionEnabled(bool enabled)
    {
        reflectionObject.SetActive(enabled);
    }
}

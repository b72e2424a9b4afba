using UnityEngine;

public class HealingEffectStatus : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // With unlimited ink this effect object removes itself on its first Start.
        if(VariableScripts.InkLimited_bool == false)
        {
            Destroy(this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

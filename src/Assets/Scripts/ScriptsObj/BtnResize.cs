using UnityEngine;

public class BtnResize : MonoBehaviour {
    [SerializeField] RectTransform[] passwordBtn_rect_arr;
	// Use this for initialization
	void Start () {

        
	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Returns each password button to scale one, so none reappears resized.
    /// </summary>
    void OnDisable()
    {
        foreach(RectTransform transform in passwordBtn_rect_arr)
            transform.localScale = Vector3.one;
    }
}

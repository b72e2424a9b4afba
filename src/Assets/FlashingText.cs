using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FlashingText : MonoBehaviour
{
	private float time;

	private const float PI = 3.14f;

	private float fade_time;

	[SerializeField]
	private float speed_flo = 1.0f;

	private float color_alfa;

	//値の最小値
	[SerializeField]
	private float threshold_flo = 0.80f;

	//間隔(今回は使用しない(0 or 1 で切り替えたいときためでコードだけ残しておく))
	private const float INTERVAL = 2.0f;

	[SerializeField]
	private TMP_Text this_text;

    // Start is called before the first frame update
    void Start()
    {
		time = 0.0f;

		color_alfa = 1.0f;
    }

    // Update is called once per frame
    void Update()
    {
		time += Time.deltaTime;

		// With threshold 0.80 the alpha swings from -0.2 to 1.8, so it goes outside 0..1 for part
		// of each cycle. One cycle lasts about 2 / speed_flo seconds, because PI is 3.14.
		color_alfa = Mathf.Sin(time * PI * speed_flo) + threshold_flo;

		this_text.color = new Color(1.0f, 1.0f, 1.0f, color_alfa);
    }
}

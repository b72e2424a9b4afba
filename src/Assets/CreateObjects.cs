using UnityEngine;

/// <summary>
/// Spawns only this client's player, then hands it the main camera so its PlayerOperation can use
/// it.
/// </summary>
public class CreateObjects : MonoBehaviour
{
	[SerializeField]
	private GameObject playerObject;

	private Vector3 PLAYERCREATEPOS = new Vector3(0.0f, 0.25f, 0.0f);

    // Start is called before the first frame update
    void Start()
    {
		//プレイヤー生成(自分のみ)
		GameObject myPlayer = Instantiate(playerObject, PLAYERCREATEPOS, Quaternion.identity);

		//自分のプレイヤーを操作するスクリプト内のPlayerCameraにこのスクリプトがアタッチされているゲームオブジェクトのCameraを渡す
		myPlayer.GetComponent<PlayerOperation>().PlayerCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

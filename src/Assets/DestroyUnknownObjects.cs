using UnityEngine;
using UnityEngine.SceneManagement;

//名前がNew Game Objectのオブジェクトを初期化時に削除するためのクラス
public class DestroyUnknownObjects : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        DestroyUnknowns();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnPhotonPlayerConnected()
    {
		//NewGameObjectが自分以外からできます
		DestroyUnknowns();
    }

	/// <summary>
	/// Only root objects whose name is exactly "New Game Object" are removed; children with that
	/// name are left in place.
	/// </summary>
	void DestroyUnknowns()
	{
		//現在アクティブになっているシーンを取得する
		Scene currentScene = SceneManager.GetSceneByBuildIndex(SceneManager.GetActiveScene().buildIndex);

		foreach (GameObject rootObject in currentScene.GetRootGameObjects())
		{
			if(rootObject.name == "New Game Object")
			{
				Destroy(rootObject);
			}
		}
	}
}

/*
 * Spawns a rain prefab when a level starts and each frame keeps it at a fixed offset from the
 * camera. The rain stays locked to its starting height and faces the camera's horizontal heading.
 * Loading a new level destroys it.
 */
using UnityEngine;

public class Rain : MonoBehaviour {
	
	public GameObject rainPrefab;
	public Vector3 localPos;
	GameObject	rainGo;
	GameCamera	gameCamera;
	float		startY;
	
	void OnLevelStarted() {
		gameCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameCamera>();
		rainGo = Instantiate(rainPrefab) as GameObject;
		startY = gameCamera.transform.TransformPoint(localPos).y;
	}
	
	void Update()
	{
		// gameCamera is null before the first level start and after OnLoadNewLevel, which stops
		// updates to the destroyed rain.
		if (gameCamera == null)
			return;
		
		rainGo.transform.position = gameCamera.transform.TransformPoint(localPos);
		rainGo.transform.position = new Vector3(rainGo.transform.position.x, startY, rainGo.transform.position.z);
		
		Vector3	dir = gameCamera.transform.forward;
		dir.y = 0;
		dir.Normalize();
		rainGo.transform.LookAt(rainGo.transform.position + dir*10.0f, Vector3.up);
	}
	
	void OnLoadNewLevel() {
		Destroy(rainGo);
		gameCamera = null;
	}
}

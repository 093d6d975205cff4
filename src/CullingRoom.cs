/*
 * Registers this GameObject under roomId with the culling room manager found on the object tagged
 * gameManagers.
 */
using UnityEngine;

public class CullingRoom : MonoBehaviour 
{
	public string roomId = "ROOM_0";
	
	void InitializeCulling()
	{
		GameManager gameManager = GameObject.FindGameObjectWithTag( "gameManagers" ).GetComponent<GameManager>();
		gameManager.GetGullingRoomManager().NotifyRoom( roomId, this.gameObject );
	}
}

/*
 * When the main camera enters this trigger, applies this object's activeRooms list as the culling
 * manager's room configuration.
 */
using UnityEngine;
using System.Collections.Generic;

public class CullingRoomState : MonoBehaviour 
{
	public List<string> activeRooms;
	private GameManager gameManager;
	
	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag( "gameManagers" ).GetComponent<GameManager>();
	}
	
	void OnTriggerEnter( Collider other )
	{
		if ( other.gameObject != null && other.gameObject.CompareTag( "MainCamera" ) )
		{
			// gameManager is only assigned in OnLevelStarted, so that must run first.
			gameManager.GetGullingRoomManager().ChangeRoomConfiguration( activeRooms );
		}
	}
}

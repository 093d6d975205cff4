/*
 * Keeps registered room GameObjects by id and shows only those named in the current active list,
 * hiding every other registered room.
 */
using UnityEngine;
using System.Collections.Generic;

public class CullingRoomManager : MonoBehaviour 
{
	public List<string> initalRooms;
	
	private List<string> activeRooms;
	private Dictionary<string, GameObject> rooms;

	void Awake()
	{
		rooms = new Dictionary<string, GameObject> ();
		activeRooms = new List<string> ();
	}
	
	public void NotifyRoom( string roomId, GameObject go )
	{
		// Dictionary.Add throws if the same roomId is registered twice.
		rooms.Add ( roomId, go );
	}
	
	public void InitialRoomConfiguration()
	{
		ChangeRoomConfiguration ( initalRooms );
	}
	
	public void ChangeRoomConfiguration( List<string> _activeRooms )
	{
		// Keeps the caller's list reference rather than a copy.
		activeRooms = _activeRooms;
		
		foreach ( KeyValuePair<string, GameObject> room in rooms )
		{
			// A room absent from the list is deactivated.
			room.Value.SetActive( activeRooms.Contains( room.Key ) );
		}
	}
}

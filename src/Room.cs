/*
 * A level room that gathers its child doors, AI waypoints and 2D collider bounds once, then can be
 * shown or hidden by toggling its doors and a shadow overlay. Each door found in its children is
 * linked back to this room. That link lets CalculateDoorDirections move from room to room through
 * each door's paired door when searching for a route. GetClosestAILinePoint picks the waypoint
 * nearest a given transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer shadow;

	public Transform levelSpawnPosition;

	[HideInInspector]
	public Vector2 X_dimention;

	[HideInInspector]
	public Vector2 Y_dimention;

	[HideInInspector]
	public List<Door> doors = new List<Door>();

	private BoxCollider2D col;

	[Header("AI Navigation")]
	[SerializeField]
	private Transform AiLineContainer;

	[HideInInspector]
	public Transform[] roomLine;

	private bool initialized;

	private void Awake()
	{
		InitializeRoom();
	}

	/// <summary>
	/// Guarded by initialized, so repeat calls from level code do nothing.
	/// </summary>
	public void InitializeRoom()
	{
		if (!initialized)
		{
			if (shadow != null)
			{
				shadow.enabled = false;
			}
			col = GetComponent<BoxCollider2D>();
			doors.Clear();
			if (AiLineContainer != null)
			{
				// GetComponentsInChildren includes the container itself at index 0; that slot is
				// replaced with the last waypoint.
				roomLine = AiLineContainer.GetComponentsInChildren<Transform>();
				roomLine[0] = roomLine[roomLine.Length - 1];
			}
			foreach (Transform child in GetComponentsInChildren<Transform>())
			{
				if (child.GetComponent<Door>() != null)
				{
					Door door = child.GetComponent<Door>();
					doors.Add(door);
					door.myRoom = this;
				}
			}
			if (col != null)
			{
				Vector3 min = col.bounds.min;
				Vector3 max = col.bounds.max;
				// X_dimention and Y_dimention hold the (min, max) of the collider's world bounds
				// on each axis.
				X_dimention.x = min.x;
				X_dimention.y = max.x;
				Y_dimention.x = min.y;
				Y_dimention.y = max.y;
			}
			initialized = true;
		}
	}

	public void MakeRoomUnactive()
	{
		for (int i = 0; i < doors.Count; i++)
		{
			doors[i].gameObject.SetActive(false);
		}
		if (shadow != null)
		{
			shadow.enabled = true;
		}
	}

	public void MakeRoomActive()
	{
		for (int i = 0; i < doors.Count; i++)
		{
			doors[i].gameObject.SetActive(true);
		}
		if (shadow != null)
		{
			shadow.enabled = false;
		}
	}

	/// <summary>
	/// Depth-first search: visited is shared across the recursion so no room is entered twice, and
	/// startRoom holds the room just left. On success fullList gets the door into requiredRoom
	/// first, then each door back toward where the search began, e.g. A to C through B gives [B's
	/// door to C, A's door to B].
	/// </summary>
	public bool CalculateDoorDirections(Room startRoom, Room requiredRoom, Door previousDoor, ref List<Door> fullList, List<Room> visited = null)
	{
		visited = visited ?? new List<Room>();
		visited.Add(this);
		for (int i = 0; i < doors.Count; i++)
		{
			if (doors[i].brotherDoor.myRoom == requiredRoom)
			{
				fullList.Add(doors[i]);
				return true;
			}
			if (doors[i].brotherDoor.myRoom != startRoom && !visited.Contains(doors[i].brotherDoor.myRoom))
			{
				previousDoor = doors[i];
				if (doors[i].brotherDoor.myRoom.CalculateDoorDirections(this, requiredRoom, previousDoor, ref fullList, visited))
				{
					fullList.Add(previousDoor);
					return true;
				}
			}
		}
		return false;
	}

	public Transform GetClosestAILinePoint(Transform pos)
	{
		// Points 1000 or more units away are never picked, and with none closer the result is
		// null.
		float closestDistance = 1000f;
		Transform result = null;
		for (int i = 0; i < roomLine.Length; i++)
		{
			if (Vector2.Distance(roomLine[i].position, pos.position) < closestDistance)
			{
				result = roomLine[i];
				closestDistance = Vector2.Distance(roomLine[i].position, pos.position);
			}
		}
		return result;
	}

	public void CheckRoomByDoor(Room reqiuired)
	{
	}
}

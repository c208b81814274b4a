/*
 * At start, places the given AI at pos and sets room as its current room.
 */
using UnityEngine;

public class MoveAI_ToAnotherRoom : MonoBehaviour
{
	private bool done;

	public Basic_AI ai;

	public Room room;

	public Transform pos;

	private void Start()
	{
		if (!done)
		{
			ai.currentRoom = room;
			ai.transform.position = pos.position;
			done = true;
		}
	}
}

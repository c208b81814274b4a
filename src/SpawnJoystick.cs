/*
 * Holds a joystick GameObject reference assigned in the inspector.
 */
using UnityEngine;

public class SpawnJoystick : MonoBehaviour
{
	[SerializeField]
	private GameObject joystick;

	private void Start()
	{
	}
}

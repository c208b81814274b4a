/*
 * Stores the most recently awakened instance in a static field for global access.
 */
using UnityEngine;

public class LastLevelTrigger : MonoBehaviour
{
	public static LastLevelTrigger instance;

	private void Awake()
	{
		instance = this;
	}
}

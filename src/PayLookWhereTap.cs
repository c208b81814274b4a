/*
 * Rotates this object about z to face center with a 90 degree offset, and keeps its last rotation
 * while within 2 units.
 */
using UnityEngine;

public class PayLookWhereTap : MonoBehaviour
{
	[SerializeField]
	private Transform center;

	private void Update()
	{
		if (Vector2.Distance(transform.position, center.position) > 2f)
		{
			float angle = Mathf.Atan2(center.position.y - transform.position.y, center.position.x - transform.position.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Euler(0f, 0f, angle + 90f);
		}
	}
}

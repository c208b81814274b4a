using UnityEngine;

public class PayLookWhereTap : MonoBehaviour
{
	[SerializeField]
	private Transform center;

	private void Update()
	{
		if (Vector2.Distance(transform.position, center.position) > 2f)
		{
			float f = Mathf.Atan2(center.position.y - transform.position.y, center.position.x - transform.position.x);
			float z = 57.29578f * f;
			transform.rotation = Quaternion.Euler(0f, 0f, z + 90f);
		}
	}
}

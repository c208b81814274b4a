using UnityEngine;

public class PayLookWhereTap : MonoBehaviour
{
	[SerializeField]
	private Transform center;

	private void Update()
	{
		if (Vector2.Distance(base.transform.position, center.position) > 2f)
		{
			float f = Mathf.Atan2(center.position.y - base.transform.position.y, center.position.x - base.transform.position.x);
			float z = 57.29578f * f;
			base.transform.rotation = Quaternion.Euler(0f, 0f, z + 90f);
		}
	}
}

using UnityEngine;

namespace Global
{
	/// <summary>
	/// The minimap camera: it stays above its target each frame, at its own height.
	/// </summary>
	public class FollowTarget : MonoBehaviour
	{
		public Transform target;

		void Update ()
		{
			if (target)
				transform.position = new Vector3 (target.position.x, transform.position.y, target.position.z);
		}
	}
}

using UnityEngine;

namespace KJUtil {

	/// <summary>
	/// Stands in a layout for another UI object, linkedObject.
	/// </summary>
	public class KJUIProxy : MonoBehaviour {

		public GameObject linkedObject;
	}
}

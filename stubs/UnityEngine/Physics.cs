// Stand-in for Unity's camera and physics: no projection (screen x,y is world x,y), and a ray hits every
// enabled BoxCollider of an active object whose box holds the ray's x,y. That is the whole physics.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main {
			get {
				GameObject tagged = GameObject.FindGameObjectWithTag ("MainCamera");
				return tagged ? tagged.GetComponent<Camera> () : null;
			}
		}

		public Ray ScreenPointToRay (Vector3 position) { return new Ray { origin = position }; }
	}

	public struct Ray
	{
		public Vector3 origin;
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Collider : Behaviour
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3 (1, 1, 1);
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll (Ray ray)
		{
			List<RaycastHit> hits = new List<RaycastHit> ();
			foreach (GameObject go in Host.objects) {
				BoxCollider box = go.GetComponent<BoxCollider> ();
				if (!go.activeInHierarchy || !box || !box.enabled) continue;
				Vector3 middle = go.transform.position + box.center;
				if (Mathf.Abs (ray.origin.x - middle.x) <= box.size.x / 2 && Mathf.Abs (ray.origin.y - middle.y) <= box.size.y / 2) {
					hits.Add (new RaycastHit { collider = box });
				}
			}
			return hits.ToArray ();
		}
	}
}

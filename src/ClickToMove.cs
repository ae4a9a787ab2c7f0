/*
 * While the left mouse button is held, steers the agent every frame toward the world point under
 * the cursor.
 */
using UnityEngine;

[RequireComponent(typeof(PolyNavAgent))]
public class ClickToMove : MonoBehaviour
{
	PolyNavAgent _agent;

	PolyNavAgent agent {
		get {
			return _agent != null ? _agent : (_agent = GetComponent<PolyNavAgent>());
		}
	}

	void Update () {
		if (Input.GetMouseButton(0)) {
			agent.SetDestination((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition));
		}
	}
}

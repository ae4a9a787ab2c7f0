/*
 * Points the agent at the target's position every frame; while no target is set, no new
 * destination is issued.
 */
using UnityEngine;

[RequireComponent(typeof(PolyNavAgent))]
public class FollowTarget : MonoBehaviour {
	public Transform target;

	PolyNavAgent _agent;
	
	PolyNavAgent agent {
		get {
			return _agent != null ? _agent : (_agent = GetComponent<PolyNavAgent>());
		}
	}

	void Update () {
		if (target != null) {
			agent.SetDestination((Vector2)target.position);
		}
	}
}

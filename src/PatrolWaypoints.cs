/*
 * Sends the agent around WPoints in a loop, starting one second after Start; reaching a point, or
 * the agent reporting it invalid, moves on to the next one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(PolyNavAgent))]
public class PatrolWaypoints : MonoBehaviour
{
	PolyNavAgent _agent;
	PolyNavAgent agent {
		get {
			return _agent != null ? _agent : (_agent = GetComponent<PolyNavAgent>());
		}
	}

	public List<Vector2> WPoints = new List<Vector2>();

	/// <summary>
	/// Starts at -1 so that the first MoveNext picks index 0.
	/// </summary>
	int currentIndex = -1;

	void OnEnable() {
		// Handlers are added on enable and removed on disable, so re-enabling the component does
		// not subscribe them twice.
		agent.OnDestinationReached += MoveNext;
		agent.OnDestinationInvalid += MoveNext;
	}
	void OnDisable() {
		agent.OnDestinationReached -= MoveNext;
		agent.OnDestinationInvalid -= MoveNext;
	}

	IEnumerator Start() {
		yield return new WaitForSeconds(1f);
		if(WPoints.Count > 0)
			MoveNext();
	}

	void MoveNext() {
		// Repeat wraps the index around: with three points, the step after index 2 goes back to 0.
		currentIndex = (int)Mathf.Repeat(currentIndex + 1, WPoints.Count);
		agent.SetDestination(WPoints[currentIndex]);
	}

	void OnDrawGizmosSelected() {
		// Display patrol waypoints in editor
		for (int i = 0; i < WPoints.Count; i++) {
			Gizmos.DrawSphere((Vector3)WPoints[i], 0.1f);
		}
	}
}

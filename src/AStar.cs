/*
 * Searches for a path between two PathNodes with A* and passes it to a callback as positions from
 * start to end, or null when the end cannot be reached. Neighbours are stored as indices into
 * allNodes. The search writes gCost, hCost and parent directly on the shared nodes, so each run
 * leaves its costs on the nodes it reached.
 */
using System;
using System.Collections.Generic;
using PolyNav2D;
using UnityEngine;

internal static class AStar {

	public static void CalculatePath(PathNode startNode, PathNode endNode, List<PathNode> allNodes, Action<Vector2[]> callback ) {
		// Can return null if no path is found
		Vector2[] wayPoints = Internal_CalculatePath (startNode, endNode, allNodes);
		callback.Invoke (wayPoints);
	}

	static Vector2[] Internal_CalculatePath(PathNode startNode, PathNode endNode, List<PathNode> allNodes) {
		Heap<PathNode> openSet = new Heap<PathNode> (allNodes.Count);
		var closedSet = new HashSet<PathNode>();

		bool found = false;

		openSet.Add (startNode);
		while (openSet.Count > 0)
		{
			var currentNode = openSet.RemoveFirst ();

			if (currentNode == endNode)
			{
				found = true;
				break;
			}

			closedSet.Add (currentNode);

			var links = currentNode.links;
			for (int i = 0; i < links.Count; i++)
			{
				// Links hold indices, so each neighbour is fetched from allNodes.
				var link = allNodes[links[i]];

				if (closedSet.Contains (link))
					continue;

				float movementCost = currentNode.gCost + GetDistance (currentNode, link);
				// A neighbour is updated when this route to it is cheaper or it is not yet open;
				// UpdateItem then re-sorts the heap after its costs change.
				if (movementCost < link.gCost || !openSet.Contains (link))
				{
					link.gCost = movementCost;
					link.hCost = GetDistance (link, endNode);
					link.parent = currentNode;

					if (!openSet.Contains (link))
					{
						openSet.Add (link);
					}
					openSet.UpdateItem (link);
				}
			}
		}

		if (found)
		{
			var reversedOrder = new List<Vector2> ();

			// Following parents back from the end, a path start→A→end collects end, A, start,
			// which Reverse turns into start, A, end.
			while (endNode != startNode)
			{
				reversedOrder.Add (endNode.pos);
				endNode = endNode.parent;
			}
			reversedOrder.Add (startNode.pos);
			reversedOrder.Reverse ();

			return reversedOrder.ToArray ();
		}

		return null;
	}

	static float GetDistance(PathNode a, PathNode b) {
		return (a.pos - b.pos).magnitude;
	}
}

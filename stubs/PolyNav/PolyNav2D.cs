// Stand-in for the PolyNav 2D navigation package: the navigation map, its polygons and path requests.
using System;
using System.Collections.Generic;
using System.Linq;
using LostInBardo.Extensions;
using UnityEngine;

namespace PolyNav2D
{
	/// <summary>
	/// Holds the scene's navigation map, given by SetCustomMap, and finds paths on it.
	/// </summary>
	public class PolyNav2D : MonoBehaviour
	{
		private static PolyNav2D _current;

		private PolyMap _map;

		/// <summary>
		/// The map component of the scene, found on first use.
		/// </summary>
		public static PolyNav2D current
		{
			get { return _current != null ? _current : (_current = FindObjectOfType<PolyNav2D>()); }
		}

		public void SetCustomMap(PolyMap map)
		{
			_map = map;
		}

		/// <summary>
		/// Links the map's corners, the start and the goal wherever the straight segment between
		/// them stays walkable, and calls back with the path from start to goal inclusive, or with
		/// null when the goal is off the map or cannot be reached.
		/// </summary>
		public void FindPath(Vector2 start, Vector2 goal, Action<Vector2[]> callback)
		{
			if (!_map.PointIsValid(goal))
			{
				callback(null);
				return;
			}

			var nodes = _map.Corners.Select(corner => new PathNode(corner)).ToList();
			var startNode = new PathNode(start);
			var endNode = new PathNode(goal);
			nodes.Add(startNode);
			nodes.Add(endNode);

			for (int i = 0; i < nodes.Count; i++)
			{
				for (int j = i + 1; j < nodes.Count; j++)
				{
					if (_map.SegmentIsValid(nodes[i].pos, nodes[j].pos))
					{
						nodes[i].links.Add(j);
						nodes[j].links.Add(i);
					}
				}
			}

			AStar.CalculatePath(startNode, endNode, nodes, callback);
		}
	}

	/// <summary>
	/// The walkable area: inside the master polygon and outside every obstacle polygon.
	/// </summary>
	public class PolyMap
	{
		/// <summary>
		/// How far path corners sit from the polygons' corners, into the walkable area.
		/// </summary>
		private const float CornerOffset = 0.05f;

		private readonly Polygon _master;

		private readonly Polygon[] _obstacles;

		private readonly List<Polygon> _polygons = new List<Polygon>();

		/// <summary>
		/// The polygons' corners moved slightly into the walkable area along the corner's bisector,
		/// so that paths round them without touching an edge.
		/// </summary>
		internal readonly List<Vector2> Corners = new List<Vector2>();

		public PolyMap(Polygon master, Polygon[] obstacles)
		{
			_master = master;
			_obstacles = obstacles;
			_polygons.Add(master);
			_polygons.AddRange(obstacles);

			foreach (var polygon in _polygons)
			{
				var points = polygon.points;
				for (int i = 0; i < points.Length; i++)
				{
					var prev = points[(i + points.Length - 1) % points.Length];
					var next = points[(i + 1) % points.Length];
					var bisector = ((prev - points[i]).normalized + (next - points[i]).normalized).normalized;
					if (bisector == Vector2.zero)
					{
						// A straight corner: the edge's normal.
						bisector = new Vector2(points[i].y - next.y, next.x - points[i].x).normalized;
					}

					var corner = points[i] + bisector * CornerOffset;
					if (PointIsValid(corner) || PointIsValid(corner = points[i] - bisector * CornerOffset))
					{
						Corners.Add(corner);
					}
				}
			}
		}

		internal bool PointIsValid(Vector2 point)
		{
			if (!_master.Contains(point))
			{
				return false;
			}

			foreach (var obstacle in _obstacles)
			{
				if (obstacle.Contains(point))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Whether the segment touches no polygon edge; with walkable ends and middle it is then walkable all along.
		/// </summary>
		internal bool SegmentIsValid(Vector2 a, Vector2 b)
		{
			if (!PointIsValid((a + b) / 2f)) return false;
			foreach (var polygon in _polygons)
			{
				var points = polygon.points;
				for (int i = 0; i < points.Length; i++)
				{
					if (Vector2Extension.IntersectsLine(a, b, points[i], points[(i + 1) % points.Length]) != null)
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// A closed polygon; either winding.
	/// </summary>
	public class Polygon
	{
		public readonly Vector2[] points;

		public Polygon(Vector2[] points)
		{
			this.points = points;
		}

		/// <summary>
		/// Even-odd rule: a ray to the right of the point crosses the edges an odd number of times.
		/// </summary>
		public bool Contains(Vector2 point)
		{
			var inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
			{
				if ((points[i].y > point.y) != (points[j].y > point.y) &&
				    point.x < (points[j].x - points[i].x) * (point.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}
}

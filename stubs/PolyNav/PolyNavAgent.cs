// Stand-in for the PolyNav 2D navigation package: the agent that walks its GameObject along a path of the map.
using System;
using UnityEngine;

/// <summary>
/// Asks PolyNav2D.current for a path and walks its transform along it in LateUpdate, at
/// maxSpeed * SpeedFactor units per second, keeping its z.
/// </summary>
public class PolyNavAgent : MonoBehaviour
{
	/// <summary>
	/// Units per second before SpeedFactor.
	/// </summary>
	public float maxSpeed = 3.5f;

	/// <summary>
	/// Raised when a path to a new destination is found; nextPoint is then its first point.
	/// </summary>
	public event Action OnNavigationStarted;

	/// <summary>
	/// Raised at each corner of the path with the point walked to next.
	/// </summary>
	public event Action<Vector2> OnNavigationPointReached;

	public event Action OnDestinationReached;

	/// <summary>
	/// Raised when the destination is off the map or cannot be reached; the agent stops.
	/// </summary>
	public event Action OnDestinationInvalid;

	private Vector2[] _path;

	private int _pathIndex;

	/// <summary>
	/// The destination last asked for.
	/// </summary>
	public Vector2 primeGoal { get; private set; }

	/// <summary>
	/// Whether the agent still has path to walk.
	/// </summary>
	public bool pathPending
	{
		get { return _path != null; }
	}

	/// <summary>
	/// The path point walked to now, or the agent's position when it has no path.
	/// </summary>
	public Vector2 nextPoint
	{
		get { return _path != null ? _path[_pathIndex] : (Vector2)transform.position; }
	}

	protected virtual float SpeedFactor
	{
		get { return 1f; }
	}

	/// <summary>
	/// Until a destination is set, the agent's own position is its goal.
	/// </summary>
	protected virtual void Awake()
	{
		primeGoal = transform.position;
	}

	public void SetDestination(Vector2 goal)
	{
		primeGoal = goal;
		PolyNav2D.PolyNav2D.current.FindPath(transform.position, goal, SetPath);
	}

	/// <summary>
	/// Stops where the agent is, raising no event.
	/// </summary>
	public void Stop()
	{
		_path = null;
	}

	private void SetPath(Vector2[] path)
	{
		_path = path;
		_pathIndex = 1;
		var handler = path == null ? OnDestinationInvalid : OnNavigationStarted;
		if (handler != null) handler();
	}

	/// <summary>
	/// The step left after a corner carries on along the next segment. Handlers of the events may
	/// set a new destination; the walk stops for this frame once the destination is reached.
	/// </summary>
	private void LateUpdate()
	{
		var step = maxSpeed * SpeedFactor * Time.deltaTime;
		while (_path != null)
		{
			var position = (Vector2)transform.position;
			var point = _path[_pathIndex];
			var distance = Vector2.Distance(position, point);
			if (distance > step)
			{
				MoveTo(Vector2.MoveTowards(position, point, step));
				return;
			}

			MoveTo(point);
			step -= distance;
			if (_pathIndex == _path.Length - 1)
			{
				_path = null;
				if (OnDestinationReached != null) OnDestinationReached();
				return;
			}

			_pathIndex++;
			if (OnNavigationPointReached != null) OnNavigationPointReached(_path[_pathIndex]);
		}
	}

	private void MoveTo(Vector2 point)
	{
		transform.position = new Vector3(point.x, point.y, transform.position.z);
	}
}

// Stand-in for the Unity engine (UnityEngine): coroutines and the things they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour Owner;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		object _wait;
		float _waitUntil;
		int _stepFrame;
		internal bool Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			_stack.Push(routine);
			UnityHost.Coroutines.Add(this);
		}

		// Runs the routine up to its next yield.
		internal void Step()
		{
			_stepFrame = Time.frameCount;
			while (!Done)
			{
				var top = _stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (Done) return;
				if (!moved)
				{
					_stack.Pop();
					if (_stack.Count == 0) Finish();
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				{
					_stack.Push(nested);
					continue;
				}
				_wait = current;
				if (current is WaitForSeconds wait) _waitUntil = Time.time + wait.Seconds;
				return;
			}
		}

		// Called once a frame after Update: goes on if what it waits for is over.
		internal void Resume()
		{
			if (Done || _stepFrame == Time.frameCount) return;
			if (Owner._destroyed || !Owner._gameObject.activeInHierarchy) { Stop(); return; }
			bool ready;
			switch (_wait)
			{
				case WaitForSeconds _: ready = Time.time >= _waitUntil; break;
				case Coroutine other: ready = other.Done; break;
				case AsyncOperation operation: ready = operation.isDone; break;
				case CustomYieldInstruction custom: ready = !custom.keepWaiting; break;
				default: ready = true; break;
			}
			if (ready) Step();
		}

		// A finished coroutine lets the ones waiting for it go on at once, as in Unity.
		void Finish()
		{
			Stop();
			foreach (var waiting in UnityHost.Coroutines.ToArray())
				if (waiting._wait == this && !waiting.Done) waiting.Step();
		}

		internal void Stop()
		{
			Done = true;
			Owner._coroutines.Remove(this);
			UnityHost.Coroutines.Remove(this);
		}
	}
}

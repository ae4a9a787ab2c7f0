// Stand-in for the PolyNav 2D navigation package: the path search's node and open-set heap.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PolyNav2D
{
	/// <summary>
	/// A point of a path search, linked to others by their indices in the search's node list.
	/// </summary>
	public class PathNode : IHeapItem<PathNode>
	{
		public Vector2 pos;

		public List<int> links = new List<int>();

		public float gCost;

		public float hCost;

		public PathNode parent;

		public PathNode(Vector2 pos)
		{
			this.pos = pos;
		}

		public int HeapIndex { get; set; }

		/// <summary>
		/// Lower total cost first; equal totals put the node nearer the goal first.
		/// </summary>
		public int CompareTo(PathNode other)
		{
			var compare = (gCost + hCost).CompareTo(other.gCost + other.hCost);
			return compare != 0 ? compare : hCost.CompareTo(other.hCost);
		}
	}

	/// <summary>
	/// An item that knows its place in a Heap.
	/// </summary>
	public interface IHeapItem<T> : IComparable<T>
	{
		int HeapIndex { get; set; }
	}

	/// <summary>
	/// A binary min-heap of fixed capacity; the first item is the one that compares lowest.
	/// </summary>
	public class Heap<T> where T : class, IHeapItem<T>
	{
		private readonly T[] _items;

		public Heap(int maxSize)
		{
			_items = new T[maxSize];
		}

		public int Count { get; private set; }

		public void Add(T item)
		{
			item.HeapIndex = Count;
			_items[Count++] = item;
			SortUp(item);
		}

		public T RemoveFirst()
		{
			var first = _items[0];
			_items[0] = _items[--Count];
			_items[0].HeapIndex = 0;
			SortDown(_items[0]);
			return first;
		}

		public bool Contains(T item)
		{
			return item.HeapIndex < Count && _items[item.HeapIndex] == item;
		}

		/// <summary>
		/// Moves an item whose cost went down to its place.
		/// </summary>
		public void UpdateItem(T item)
		{
			SortUp(item);
		}

		private void SortUp(T item)
		{
			while (item.HeapIndex > 0)
			{
				var parent = _items[(item.HeapIndex - 1) / 2];
				if (item.CompareTo(parent) >= 0)
				{
					return;
				}
				Swap(item, parent);
			}
		}

		private void SortDown(T item)
		{
			while (true)
			{
				var left = item.HeapIndex * 2 + 1;
				if (left >= Count)
				{
					return;
				}

				var child = left + 1 < Count && _items[left + 1].CompareTo(_items[left]) < 0 ? _items[left + 1] : _items[left];
				if (child.CompareTo(item) >= 0)
				{
					return;
				}
				Swap(item, child);
			}
		}

		private void Swap(T a, T b)
		{
			_items[a.HeapIndex] = b;
			_items[b.HeapIndex] = a;
			var index = a.HeapIndex;
			a.HeapIndex = b.HeapIndex;
			b.HeapIndex = index;
		}
	}
}

/*
 * Fixed-capacity queue that keeps only the latest maxCount items; a full buffer drops its oldest
 * item before adding, and enumeration runs from oldest to newest.
 */
using System.Collections;
using System.Collections.Generic;

namespace SignsOfLife.Maps
{
	class SlidingBuffer<T> : IEnumerable<T>
	{
		private readonly Queue<T> _queue;
		private readonly int _maxCount;

		public SlidingBuffer(int maxCount)
		{
			_maxCount = maxCount;
			_queue = new Queue<T>(maxCount);
		}

		public void Add(T item)
		{
			// With maxCount 0 this dequeues an empty Queue, which throws
			// InvalidOperationException.
			if (_queue.Count == _maxCount)
				_queue.Dequeue();
			_queue.Enqueue(item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _queue.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

/*
 * Keeps event subscriptions as nodes of a doubly linked list ordered by descending priority. Each
 * node stores exactly one handler, of one of seven delegate shapes, plus at most one filter. When
 * an event fires, Trigger receives all five slots and an argument count, and calls the stored
 * delegate with as many leading values as its shape takes. General delegates receive the values
 * packed in an EventRelated. Enqueue and Dequeue keep the previous and next links consistent, and
 * they return nodes from which the caller must track the new head. DelayDequeue marks a node dead
 * so Trigger and Filter skip it until it is actually unlinked.
 */
namespace CALTAVIA.Event
{
	using System;

	/// <summary>
	/// Implements every EventFilter arity, so one node object can be returned as whichever filter
	/// handle the calling event type needs.
	/// </summary>
	internal class EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> : IDisposable,
		EventFilter, EventFilter<TArg1>, EventFilter<TArg1, TArg2>, EventFilter<TArg1, TArg2, TArg3>, EventFilter<TArg1, TArg2, TArg3, TArg4>, EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5>
	{
		/// <summary>
		/// Tag for which of the seven handler fields below was set by the constructor; Trigger and
		/// Find read only that field.
		/// </summary>
		private HandlerType mHandlerType;

		private Handler handler;
		private Handler<TArg1> handlerSourceArg1;
		private Handler<TArg1, TArg2> handlerSourceArg2;
		private Handler<TArg1, TArg2, TArg3> handlerSourceArg3;
		private Handler<TArg1, TArg2, TArg3, TArg4> handlerSourceArg4;
		private Handler<TArg1, TArg2, TArg3, TArg4, TArg5> handlerSourceArg5;
		private Handler<EventRelated> handlerGeneral;

		/// <summary>
		/// Null means no filter was set, and Filter then lets every call through; otherwise it tags
		/// which filter field is live.
		/// </summary>
		private HandlerType? mFilterType = null;

		private Filter filter;
		private Filter<TArg1> filterSourceArg1;
		private Filter<TArg1, TArg2> filterSourceArg2;
		private Filter<TArg1, TArg2, TArg3> filterSourceArg3;
		private Filter<TArg1, TArg2, TArg3, TArg4> filterSourceArg4;
		private Filter<TArg1, TArg2, TArg3, TArg4, TArg5> filterSourceArg5;
		private Filter<EventRelated> filterGeneral;

		/// <summary>
		/// Fixed at construction; it is the ordering key used by Enqueue, with higher values placed
		/// nearer the head.
		/// </summary>
		private int priority;

		private EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> previous = null;
		private EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> next = null;

		/// <summary>
		/// True only for the duration of the handler call inside Trigger.
		/// </summary>
		private bool locked;
		/// <summary>
		/// Once set by DelayDequeue it is never cleared in this class, so the node stays inert
		/// until it is unlinked.
		/// </summary>
		private bool delayDequeue = false;
		private bool once;

		public bool HasFilter
		{
			get
			{
				return mFilterType != null;
			}
		}

		public int Priority
		{
			get
			{
				return this.priority;
			}
		}

		public bool IsOnce
		{
			get
			{
				return once;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Previous
		{
			get
			{
				return this.previous;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Next
		{
			get
			{
				return this.next;
			}
		}

		public bool HasPrevious
		{
			get
			{
				return this.previous != null;
			}
		}

		public bool HasNext
		{
			get
			{
				return this.next != null;
			}
		}

		public bool IsLast
		{
			get
			{
				return this.next == null;
			}
		}

		public bool IsFirst
		{
			get
			{
				return this.previous == null;
			}
		}

		/// <summary>
		/// Counts hops back to the head recursively, so the cost grows with position: the head is
		/// 0, and the third node returns 2.
		/// </summary>
		public int Index
		{
			get
			{
				if (this.IsFirst)
				{
					return 0;
				}
				return this.previous.Index + 1;
			}
		}

		public bool IsDelayDequeue
		{
			get
			{
				return this.delayDequeue;
			}
		}

		/// <summary>
		/// Counts this node plus all nodes after it, so on the head it gives the list length; on
		/// the second node of three it gives 2.
		/// </summary>
		public int CountFromHere
		{
			get
			{
				if (this.IsLast)
				{
					return 1;
				}
				return this.next.CountFromHere + 1;
			}
		}

		/// <summary>
		/// Recursive walk back to the head; used by Dequeue and Exterminate to find the list start
		/// from any node.
		/// </summary>
		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> FirstNode
		{
			get
			{
				if (this.IsFirst)
				{
					return this;
				}
				return this.previous.FirstNode;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> LastNode
		{
			get
			{
				if (this.IsLast)
				{
					return this;
				}
				return this.next.LastNode;
			}
		}

		public bool IsLocked
		{
			get
			{
				return locked;
			}
		}

		/// <summary>
		/// Shared by the public constructors, which each add exactly one delegate matching the tag
		/// set here.
		/// </summary>
		private EventHandlerWrap(HandlerType ht, int priority, bool once)
		{
			this.mHandlerType = ht;
			this.priority = priority;
			this.once = once;
		}

		public EventHandlerWrap(Handler handler, int priority, bool once)
			: this(HandlerType.EMPTY, priority, once)
		{
			this.handler = handler;
		}

		public EventHandlerWrap(Handler<TArg1> handler, int priority, bool once)
			: this(HandlerType.ARG_1, priority, once)
		{
			this.handlerSourceArg1 = handler;
		}

		public EventHandlerWrap(Handler<TArg1, TArg2> handler, int priority, bool once)
			: this(HandlerType.ARG_2, priority, once)
		{
			this.handlerSourceArg2 = handler;
		}

		public EventHandlerWrap(Handler<TArg1, TArg2, TArg3> handler, int priority, bool once)
			: this(HandlerType.ARG_3, priority, once)
		{
			this.handlerSourceArg3 = handler;
		}

		public EventHandlerWrap(Handler<TArg1, TArg2, TArg3, TArg4> handler, int priority, bool once)
			: this(HandlerType.ARG_4, priority, once)
		{
			this.handlerSourceArg4 = handler;
		}

		public EventHandlerWrap(Handler<TArg1, TArg2, TArg3, TArg4, TArg5> handler, int priority, bool once)
			: this(HandlerType.ARG_5, priority, once)
		{
			this.handlerSourceArg5 = handler;
		}

		public EventHandlerWrap(Handler<EventRelated> handler, int priority, bool once)
			: this(HandlerType.GENERAL, priority, once)
		{
			this.handlerGeneral = handler;
		}

		/// <summary>
		/// argSize tells a general handler how many of the five slots are real values; typed
		/// handlers ignore it and read a fixed prefix.
		/// </summary>
		public void Trigger(int argSize, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
		{
			// A node marked by DelayDequeue is skipped silently even though it is still linked.
			if (IsDelayDequeue)
			{
				return;
			}
			locked = true;
			switch (mHandlerType)
			{
				case HandlerType.EMPTY:
					this.handler();
					break;
				case HandlerType.ARG_1:
					this.handlerSourceArg1(arg1);
					break;
				case HandlerType.ARG_2:
					this.handlerSourceArg2(arg1, arg2);
					break;
				case HandlerType.ARG_3:
					this.handlerSourceArg3(arg1, arg2, arg3);
					break;
				case HandlerType.ARG_4:
					this.handlerSourceArg4(arg1, arg2, arg3, arg4);
					break;
				case HandlerType.ARG_5:
					this.handlerSourceArg5(arg1, arg2, arg3, arg4, arg5);
					break;
				case HandlerType.GENERAL:
					// Only the first argSize slots are copied; with argSize 2 the array is {arg1,
					// arg2} and arg3 through arg5 are dropped.
					object[] args = new object[argSize];
					if (argSize > 4)
					{
						args[4] = arg5;
					}
					if (argSize > 3)
					{
						args[3] = arg4;
					}
					if (argSize > 2)
					{
						args[2] = arg3;
					}
					if (argSize > 1)
					{
						args[1] = arg2;
					}
					if (argSize > 0)
					{
						args[0] = arg1;
					}
					this.handlerGeneral(new EventRelated(args));
					break;
			}
			locked = false;
		}

		/// <summary>
		/// Searches forward from this node only, so it must be called on the head to cover the
		/// whole list. A node matches when both the shape tag and the delegate compare equal, so
		/// the same method added as two different shapes is never confused.
		/// </summary>
		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Find(Handler handler)
		{
			if (mHandlerType == HandlerType.EMPTY && this.handler == handler)
			{
				return this;
			}
			else if (!IsLast)
			{
				return this.next.Find(handler);
			}
			else
			{
				return null;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Find(Handler<TArg1> handler)
		{
			if (mHandlerType == HandlerType.ARG_1 && this.handlerSourceArg1 == handler)
			{
				return this;
			}
			else if (!IsLast)
			{
				return this.next.Find(handler);
			}
			else
			{
				return null;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Find(Handler<TArg1, TArg2> handler)
		{
			if (mHandlerType == HandlerType.ARG_2 && this.handlerSourceArg2 == handler)
			{
				return this;
			}
			else if (!IsLast)
			{
				return this.next.Find(handler);
			}
			else
			{
				return null;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Find(Handler<TArg1, TArg2, TArg3> handler)
		{
			if (mHandlerType == HandlerType.ARG_3 && this.handlerSourceArg3 == handler)
			{
				return this;
			}
			else if (!IsLast)
			{
				return this.next.Find(handler);
			}
			else
			{
				return null;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Find(Handler<TArg1, TArg2, TArg3, TArg4> handler)
		{
			if (mHandlerType == HandlerType.ARG_4 && this.handlerSourceArg4 == handler)
			{
				return this;
			}
			else if (!IsLast)
			{
				return this.next.Find(handler);
			}
			else
			{
				return null;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Find(Handler<TArg1, TArg2, TArg3, TArg4, TArg5> handler)
		{
			if (mHandlerType == HandlerType.ARG_5 && this.handlerSourceArg5 == handler)
			{
				return this;
			}
			else if (!IsLast)
			{
				return this.next.Find(handler);
			}
			else
			{
				return null;
			}
		}

		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Find(Handler<EventRelated> handler)
		{
			if (mHandlerType == HandlerType.GENERAL && this.handlerGeneral == handler)
			{
				return this;
			}
			else if (!IsLast)
			{
				return this.next.Find(handler);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns false for a delay-dequeued node, true when no filter is set, and otherwise the
		/// filter's own verdict on the same argument prefix that Trigger would use.
		/// </summary>
		public bool Filter(int argSize, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
		{
			if (IsDelayDequeue)
			{
				return false;
			}
			if (mFilterType != null)
			{
				switch (mFilterType.Value)
				{
					case HandlerType.EMPTY:
						return this.filter();
					case HandlerType.ARG_1:
						return this.filterSourceArg1(arg1);
					case HandlerType.ARG_2:
						return this.filterSourceArg2(arg1, arg2);
					case HandlerType.ARG_3:
						return this.filterSourceArg3(arg1, arg2, arg3);
					case HandlerType.ARG_4:
						return this.filterSourceArg4(arg1, arg2, arg3, arg4);
					case HandlerType.ARG_5:
						return this.filterSourceArg5(arg1, arg2, arg3, arg4, arg5);
					case HandlerType.GENERAL:
						object[] args = new object[argSize];
						if (argSize > 4)
						{
							args[4] = arg5;
						}
						if (argSize > 3)
						{
							args[3] = arg4;
						}
						if (argSize > 2)
						{
							args[2] = arg3;
						}
						if (argSize > 1)
						{
							args[1] = arg2;
						}
						if (argSize > 0)
						{
							args[0] = arg1;
						}
						return this.filterGeneral(new EventRelated(args));
				}
			}
			return true;
		}

		/// <summary>
		/// Each Filter setter overwrites mFilterType, so a node has at most one active filter; the
		/// last one set wins.
		/// </summary>
		public void Filter(Filter filter)
		{
			mFilterType = HandlerType.EMPTY;
			this.filter = filter;
		}

		public void FilterGeneral(Filter<EventRelated> filter)
		{
			mFilterType = HandlerType.GENERAL;
			this.filterGeneral = filter;
		}

		public void Filter(Filter<TArg1> filter)
		{
			mFilterType = HandlerType.ARG_1;
			this.filterSourceArg1 = filter;
		}

		public void Filter(Filter<TArg1, TArg2> filter)
		{
			mFilterType = HandlerType.ARG_2;
			this.filterSourceArg2 = filter;
		}

		public void Filter(Filter<TArg1, TArg2, TArg3> filter)
		{
			mFilterType = HandlerType.ARG_3;
			this.filterSourceArg3 = filter;
		}

		public void Filter(Filter<TArg1, TArg2, TArg3, TArg4> filter)
		{
			mFilterType = HandlerType.ARG_4;
			this.filterSourceArg4 = filter;
		}

		public void Filter(Filter<TArg1, TArg2, TArg3, TArg4, TArg5> filter)
		{
			mFilterType = HandlerType.ARG_5;
			this.filterSourceArg5 = filter;
		}

		/// <summary>
		/// Inserts newNode before the first node, from here on, whose priority is strictly lower,
		/// or at the tail. Equal priorities therefore keep insertion order. For example, with
		/// priorities 5, 3, 3, a new 3 goes last, while a new 4 lands between 5 and the first 3.
		/// </summary>
		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Enqueue(EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> newNode)
		{
			// Rejects self-insertion and nodes that are already linked, because relinking them
			// would corrupt another list.
			if (newNode == this)
			{
				throw new ArgumentException("newNode:不能添加自己!");
			}
			if (newNode.previous != null || newNode.next != null)
			{
				throw new ArgumentException("newNode:请添加全新节点!");
			}
			if (newNode.Priority > this.Priority)
			{
				// When this is the head there is no previous node to patch, and newNode becomes
				// the new head.
				if (this.HasPrevious)
				{
					this.previous.next = newNode;
					newNode.previous = this.previous;
				}
				newNode.next = this;
				this.previous = newNode;
			}
			else if (this.IsLast)
			{
				newNode.previous = this;
				this.next = newNode;
			}
			else
			{
				this.next.Enqueue(newNode);
			}
			// Always returns newNode, not the head; if newNode outranked the old head, the caller
			// must treat it as the new first node.
			return newNode;
		}

		/// <summary>
		/// Unlinks this node and returns the head of the remaining list, or null if this was the
		/// only node. In that case nothing is changed.
		/// </summary>
		public EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> Dequeue()
		{
			if (this.IsFirst && this.IsLast)
			{
				return null;
			}
			EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> result = this;
			if (this.IsFirst)
			{
				result = this.next;
				this.next.previous = null;
				this.next = null;
			}
			else if (this.IsLast)
			{
				// FirstNode is read before the links are cut, so the walk still reaches the true
				// head.
				result = this.FirstNode;
				this.previous.next = null;
				this.previous = null;
			}
			else
			{
				result = this.FirstNode;
				this.previous.next = this.next;
				this.next.previous = this.previous;
				this.previous = null;
				this.next = null;
			}
			return result;
		}

		/// <summary>
		/// Marks the node for later removal without touching the links, so the list stays intact
		/// during an ongoing walk.
		/// </summary>
		public void DelayDequeue()
		{
			this.delayDequeue = true;
		}

		/// <summary>
		/// Tears down the whole list this node belongs to, starting from its head, whichever node
		/// it is called on.
		/// </summary>
		public void Exterminate()
		{
			if (IsFirst)
			{
				DoExterminate();
			}
			else
			{
				FirstNode.DoExterminate();
			}
		}

		/// <summary>
		/// Recurses to the tail first, then clears links and handlers on the way back, so every
		/// node ends unlinked and disposed.
		/// </summary>
		private void DoExterminate()
		{
			if (this.HasNext)
			{
				this.next.DoExterminate();
			}
			this.next = null;
			this.previous = null;

			this.Dispose();
		}

		/// <summary>
		/// Clears only the handler delegates; filters, priority and any remaining links are left as
		/// they are.
		/// </summary>
		public void Dispose()
		{
			this.handler = null;
			this.handlerSourceArg1 = null;
			this.handlerSourceArg2 = null;
			this.handlerSourceArg3 = null;
			this.handlerSourceArg4 = null;
			this.handlerSourceArg5 = null;
			this.handlerGeneral = null;
		}
	}
}

/*
 * Typed event front ends for zero to five arguments, each a thin layer over AbstractEvent with
 * unused type slots filled by object. Subscription calls forward to _AddHandler with priority and
 * once unchanged, and they return an EventFilter handle for the new subscription. Trigger forwards
 * its arguments to _Trigger, and RemoveHandler forwards to _RemoveHandler. Each arity accepts
 * handlers that take any leading subset of the event's arguments. Each arity also accepts a
 * general handler that receives the arguments packed in an EventRelated.
 */
namespace CALTAVIA.Event
{
	/// <summary>
	/// Zero-argument event: all five base type slots are object, and Trigger passes no values.
	/// </summary>
	public class Event : AbstractEvent<object, object, object, object, object>
	{
		/// <summary>
		/// Creates another event of exactly this closed type, so code holding only an IEvent can
		/// make a matching instance without knowing the type arguments.
		/// </summary>
		public override IEvent NewEvent()
		{
			return new Event();
		}

		//=================================================================================
		// AddHandler ==> 添加事件处理器
		// Trigger ==> 触发==> 调用已经添加的事件
		//=================================================================================

		public EventFilter AddHandler(Handler handler, int priority = 0, bool once = false)
		{
			// Returns the handle from _AddHandler, through which a filter can be set for this one
			// subscription.
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter AddGeneralHandler(Handler<EventRelated> handler, int priority = 0, bool once = false)
		{
			// A general handler is handed an EventRelated instead of typed parameters; here it
			// would hold no values.
			return this._AddHandler(handler, priority, once);
		}

		public void Trigger()
		{
			// Forwards with no arguments; dispatch and ordering are handled by the base class.
			this._Trigger();
		}
	}

	//=================================
	// 一个参数
	//=================================
	public class Event<TArg1> : AbstractEvent<TArg1, object, object, object, object>
	{
		/// <summary>
		/// Same role as in the other arities: a fresh instance of Event&lt;TArg1&gt; typed as
		/// IEvent.
		/// </summary>
		public override IEvent NewEvent()
		{
			return new Event<TArg1>();
		}

		//=================================================================================
		// AddHandler ==> 添加事件处理器
		// Trigger ==> 触发==> 调用已经添加的事件
		//=================================================================================

		public void Trigger(TArg1 arg1)
		{
			// Only arg1 is supplied here; handlers registered below see it either directly or
			// packed as EventRelated.
			this._Trigger(arg1);
		}

		/// <summary>
		/// A parameterless handler may subscribe to this one-argument event and simply never sees
		/// arg1.
		/// </summary>
		public EventFilter<TArg1> AddHandler(Handler handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		/// <summary>
		/// Named AddGeneralHandler rather than AddHandler because, when TArg1 is EventRelated,
		/// Handler&lt;EventRelated&gt; and Handler&lt;TArg1&gt; would be the same type and a call
		/// would be ambiguous.
		/// </summary>
		public EventFilter<TArg1> AddGeneralHandler(Handler<EventRelated> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		/// <summary>
		/// The fully typed subscription for this arity.
		/// </summary>
		public EventFilter<TArg1> AddHandler(Handler<TArg1> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public bool RemoveHandler(Handler<TArg1> handler)
		{
			// The result is whatever _RemoveHandler reports, so callers can tell whether a
			// matching delegate was registered.
			return this._RemoveHandler(handler);
		}
	}

	//=================================
	// 二个参数
	//=================================
	public class Event<TArg1, TArg2> : AbstractEvent<TArg1, TArg2, object, object, object>
	{
		public override IEvent NewEvent()
		{
			// Returns a fresh Event<TArg1, TArg2> typed as IEvent.
			return new Event<TArg1, TArg2>();
		}

		//=================================================================================
		// AddHandler ==> 添加事件处理器
		// Trigger ==> 触发==> 调用已经添加的事件
		//=================================================================================

		public void Trigger(TArg1 arg1, TArg2 arg2)
		{
			// Both values are forwarded in order; a handler registered with fewer parameters
			// receives only the leading ones.
			this._Trigger(arg1, arg2);
		}

		public EventFilter<TArg1, TArg2> AddHandler(Handler handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2> AddGeneralHandler(Handler<EventRelated> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		/// <summary>
		/// A handler taking only TArg1 can listen to this two-argument event; it gets arg1 and not
		/// arg2.
		/// </summary>
		public EventFilter<TArg1, TArg2> AddHandler(Handler<TArg1> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2> AddHandler(Handler<TArg1, TArg2> handler, int priority = 0, bool once = false)
		{
			// Full two-parameter subscription.
			return this._AddHandler(handler, priority, once);
		}

		public bool RemoveHandler(Handler<TArg1> handler)
		{
			// Removal is looked up by delegate shape, so a Handler<TArg1> is only matched against
			// handlers added with the same shape.
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2> handler)
		{
			// Removes a two-parameter handler; returns the base result.
			return this._RemoveHandler(handler);
		}
	}

	//=================================
	// 三个参数
	//=================================
	public class Event<TArg1, TArg2, TArg3> : AbstractEvent<TArg1, TArg2, TArg3, object, object>
	{
		public override IEvent NewEvent()
		{
			// Returns a fresh Event<TArg1, TArg2, TArg3>.
			return new Event<TArg1, TArg2, TArg3>();
		}

		//=================================================================================
		// AddHandler ==> 添加事件处理器
		// Trigger ==> 触发==> 调用已经添加的事件
		//=================================================================================

		public void Trigger(TArg1 arg1, TArg2 arg2, TArg3 arg3)
		{
			// Forwards the three values in declaration order.
			this._Trigger(arg1, arg2, arg3);
		}

		public EventFilter<TArg1, TArg2, TArg3> AddHandler(Handler handler, int priority = 0, bool once = false)
		{
			// Parameterless handlers are still accepted at every arity.
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3> AddGeneralHandler(Handler<EventRelated> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3> AddHandler(Handler<TArg1> handler, int priority = 0, bool once = false)
		{
			// Prefix subscriptions: for example, a Handler<TArg1, TArg2> on this event sees arg1
			// and arg2 but not arg3.
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3> AddHandler(Handler<TArg1, TArg2> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3> AddHandler(Handler<TArg1, TArg2, TArg3> handler, int priority = 0, bool once = false)
		{
			// Full three-parameter subscription.
			return this._AddHandler(handler, priority, once);
		}

		public bool RemoveHandler(Handler<TArg1> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2, TArg3> handler)
		{
			// One RemoveHandler overload exists for each typed handler shape that can be added
			// here.
			return this._RemoveHandler(handler);
		}
	}

	//=================================
	// 四个参数
	//=================================
	public class Event<TArg1, TArg2, TArg3, TArg4> : AbstractEvent<TArg1, TArg2, TArg3, TArg4, object>
	{
		public override IEvent NewEvent()
		{
			// Returns a fresh Event<TArg1, TArg2, TArg3, TArg4>.
			return new Event<TArg1, TArg2, TArg3, TArg4>();
		}

		//=================================================================================
		// AddHandler ==> 添加事件处理器
		// Trigger ==> 触发==> 调用已经添加的事件
		//=================================================================================

		public void Trigger(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
		{
			// Forwards four values; only the fifth base slot stays unused as object.
			this._Trigger(arg1, arg2, arg3, arg4);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4> AddHandler(Handler handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4> AddGeneralHandler(Handler<EventRelated> handler, int priority = 0, bool once = false)
		{
			// The general handler gets up to four values in its EventRelated.
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4> AddHandler(Handler<TArg1> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4> AddHandler(Handler<TArg1, TArg2> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4> AddHandler(Handler<TArg1, TArg2, TArg3> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4> AddHandler(Handler<TArg1, TArg2, TArg3, TArg4> handler, int priority = 0, bool once = false)
		{
			// Full four-parameter subscription.
			return this._AddHandler(handler, priority, once);
		}

		public bool RemoveHandler(Handler<TArg1> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2, TArg3> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2, TArg3, TArg4> handler)
		{
			// Removes a four-parameter handler; the bool comes from _RemoveHandler.
			return this._RemoveHandler(handler);
		}
	}

	//=================================
	// 五个参数
	//=================================
	public class Event<TArg1, TArg2, TArg3, TArg4, TArg5> : AbstractEvent<TArg1, TArg2, TArg3, TArg4, TArg5>
	{
		public override IEvent NewEvent()
		{
			// Returns a fresh Event<TArg1, TArg2, TArg3, TArg4, TArg5>.
			return new Event<TArg1, TArg2, TArg3, TArg4, TArg5>();
		}

		//=================================================================================
		// AddHandler ==> 添加事件处理器
		// Trigger ==> 触发==> 调用已经添加的事件
		//=================================================================================

		public void Trigger(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
		{
			// The widest arity: every base type slot carries a real argument.
			this._Trigger(arg1, arg2, arg3, arg4, arg5);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> AddHandler(Handler handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> AddGeneralHandler(Handler<EventRelated> handler, int priority = 0, bool once = false)
		{
			// General handler for five arguments: its EventRelated can hold all five values.
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> AddHandler(Handler<TArg1> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> AddHandler(Handler<TArg1, TArg2> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> AddHandler(Handler<TArg1, TArg2, TArg3> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> AddHandler(Handler<TArg1, TArg2, TArg3, TArg4> handler, int priority = 0, bool once = false)
		{
			return this._AddHandler(handler, priority, once);
		}

		public EventFilter<TArg1, TArg2, TArg3, TArg4, TArg5> AddHandler(Handler<TArg1, TArg2, TArg3, TArg4, TArg5> handler, int priority = 0, bool once = false)
		{
			// Full five-parameter subscription; the shorter overloads above are the prefix forms.
			return this._AddHandler(handler, priority, once);
		}

		public bool RemoveHandler(Handler<TArg1> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2, TArg3> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2, TArg3, TArg4> handler)
		{
			return this._RemoveHandler(handler);
		}

		public bool RemoveHandler(Handler<TArg1, TArg2, TArg3, TArg4, TArg5> handler)
		{
			// Removes a five-parameter handler; the other overloads handle the shorter handler
			// shapes.
			return this._RemoveHandler(handler);
		}
	}
}

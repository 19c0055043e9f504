/*
 * Keeps an event's handlers as a chain of EventHandlerWrap nodes reached from one head field, and
 * runs them in chain order when a subclass calls a _Trigger overload. Each _Trigger overload
 * funnels into TriggerWrap with the count of arguments it received, padding the unused slots with
 * default values, so every node gets the same six-value call. The _AddHandler overloads wrap a
 * delegate, link it into the chain and return the node, while the _RemoveHandler overloads find a
 * node by its delegate and pass it to RemoveNode. RemoveNode either defers removal for a locked
 * node or unlinks and disposes it. Both adding and removing re-read the head, because linking or
 * unlinking can change which node comes first.
 */
using System;
using System.Linq.Expressions;
namespace CALTAVIA.Event
{
    /// <summary>
    /// Handler with no arguments; the generic forms below take one to five arguments, matching the
    /// event's type parameters position by position.
    /// </summary>
    public delegate void Handler();
    public delegate void Handler<TArg1>(TArg1 arg1);
    public delegate void Handler<TArg1, TArg2>(TArg1 arg1, TArg2 arg2);
    public delegate void Handler<TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3);
    public delegate void Handler<TArg1, TArg2, TArg3, TArg4>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4);
    public delegate void Handler<TArg1, TArg2, TArg3, TArg4, TArg5>(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5);

    /// <summary>
    /// Lets callers count, clear, enable or disable, and clone events without knowing their
    /// argument types.
    /// </summary>
    public interface IEvent : IDisposable
    {
        /**<summary>产生了触发器</summary>*/
        bool HasHandler { get; }
        /**<summary>触发器数量</summary>*/
        int CountHandlers { get; }
        /**<summary>是否启用，默认开启</summary>*/
        bool Enabled { get; set; }
        /**<summary>移除所有的触发器</summary>*/
        void RemoveAllHandlers();
        /**<summary>创建新个事件</summary>*/
        IEvent NewEvent();
    }

    /// <summary>
    /// Base for events with up to five typed arguments; mFirstNode is the only handler storage, and
    /// a null head means the event has no handlers.
    /// </summary>
    public abstract class AbstractEvent<TArg1, TArg2, TArg3, TArg4, TArg5> : IEvent
    {
        #region 数据
        /**<summary>触发器列表</summary>*/
        private EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> mFirstNode;
        /**<summary>是否启用，默认启用</summary>*/
        private bool mEnabled = true;
        #endregion

        #region 属性方法
        /// <summary>
        /// Implemented by subclasses to create another event of their concrete type.
        /// </summary>
        public abstract IEvent NewEvent();

        /** <summary>产生了触发器</summary>*/
        public bool HasHandler { get { return mFirstNode != null; } }

        /// <summary>
        /// Counts by walking the chain from the head; an empty event returns 0 without touching the
        /// null head.
        /// </summary>
        public int CountHandlers
        {
            get
            {
                if (HasHandler)
                {
                    return mFirstNode.CountFromHere;
                }
                return 0;
            }
        }
        /**<summary>是否启用，默认开启</summary>*/
        public bool Enabled { get { return mEnabled; } set { mEnabled = value; } }
        #endregion

        #region 触发
        /// <summary>
        /// Each _Trigger overload passes how many arguments it was actually given, so a filter or
        /// node can tell a real default value from an unused slot; for example, _Trigger(a, b)
        /// becomes TriggerWrap(2, a, b) with the last three left at default.
        /// </summary>
        protected void _Trigger()
        {
            TriggerWrap(0);
        }

        protected void _Trigger(TArg1 arg1)
        {
            TriggerWrap(1, arg1);
        }

        protected void _Trigger(TArg1 arg1, TArg2 arg2)
        {
            TriggerWrap(2, arg1, arg2);
        }

        protected void _Trigger(TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            TriggerWrap(3, arg1, arg2, arg3);
        }

        protected void _Trigger(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            TriggerWrap(4, arg1, arg2, arg3, arg4);
        }

        protected void _Trigger(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
        {
            TriggerWrap(5, arg1, arg2, arg3, arg4, arg5);
        }

        /// <summary>
        /// Walks the chain once per call and returns at once while Enabled is false. A node whose
        /// filter rejects the arguments is skipped but stays attached for later triggers.
        /// </summary>
        private void TriggerWrap(int argSize = 0, TArg1 arg1 = default(TArg1), TArg2 arg2 = default(TArg2), TArg3 arg3 = default(TArg3), TArg4 arg4 = default(TArg4), TArg5 arg5 = default(TArg5))
        {
            if (!mEnabled)
            {
                return;
            }
            if (HasHandler)
            {
                EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> node = mFirstNode;
                while (node != null)
                {
                    if (node.HasFilter && !node.Filter(argSize, arg1, arg2, arg3, arg4, arg5))
                    {
                        node = node.Next;
                    }
                    else
                    {
                        // The successor is read before any removal, because RemoveNode may unlink
                        // and dispose the current node.
                        node.Trigger(argSize, arg1, arg2, arg3, arg4, arg5);

                        var aux = node; //备份当前节点
                        node = node.Next;
                        //如果延迟移除或只执行一次，则移除之
                        if (aux.IsDelayDequeue || aux.IsOnce)
                        {
                            RemoveNode(aux);
                        }
                    }
                }
            }
        }
        #endregion

        #region 添加&内部移除触发器
        /// <summary>
        /// Wraps the delegate in a new node carrying its priority and once flag. If the chain is
        /// empty the node becomes the head; otherwise it is linked in by Enqueue and the head is
        /// re-read from the new node, because linking can change which node is first. The node is
        /// returned so callers can keep hold of it; the other _AddHandler overloads repeat these
        /// steps for each delegate shape.
        /// </summary>
        internal EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> _AddHandler(Handler handler, int priority, bool once)
        {
            var newNode = new EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5>(handler, priority, once);
            if (mFirstNode == null)
            {
                mFirstNode = newNode;
            }
            else
            {
                //既然已经存在第一个节点，就必定存在尾节点
                mFirstNode.Enqueue(newNode);
                mFirstNode = newNode.FirstNode;//添加以后，当前节点需要指向头节点
            }
            return newNode;
        }

        internal EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> _AddHandler(Handler<TArg1> handler, int priority, bool once)
        {
            var newNode = new EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5>(handler, priority, once);
            if (mFirstNode == null)
            {
                mFirstNode = newNode;
            }
            else
            {
                //既然已经存在第一个节点，就必定存在尾节点
                mFirstNode.Enqueue(newNode);
                mFirstNode = newNode.FirstNode;
            }
            return newNode;
        }

        internal EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> _AddHandler(Handler<TArg1, TArg2> handler, int priority, bool once)
        {
            var newNode = new EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5>(handler, priority, once);
            if (mFirstNode == null)
            {
                mFirstNode = newNode;
            }
            else
            {
                //既然已经存在第一个节点，就必定存在尾节点
                mFirstNode.Enqueue(newNode);
                mFirstNode = newNode.FirstNode;
            }
            return newNode;
        }

        internal EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> _AddHandler(Handler<TArg1, TArg2, TArg3> handler, int priority, bool once)
        {
            var newNode = new EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5>(handler, priority, once);
            if (mFirstNode == null)
            {
                mFirstNode = newNode;
            }
            else
            {
                //既然已经存在第一个节点，就必定存在尾节点
                mFirstNode.Enqueue(newNode);
                mFirstNode = newNode.FirstNode;
            }
            return newNode;
        }

        internal EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> _AddHandler(Handler<TArg1, TArg2, TArg3, TArg4> handler, int priority, bool once)
        {
            var newNode = new EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5>(handler, priority, once);
            if (mFirstNode == null)
            {
                mFirstNode = newNode;
            }
            else
            {
                //既然已经存在第一个节点，就必定存在尾节点
                mFirstNode.Enqueue(newNode);
                mFirstNode = newNode.FirstNode;
            }
            return newNode;
        }

        internal EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> _AddHandler(Handler<TArg1, TArg2, TArg3, TArg4, TArg5> handler, int priority, bool once)
        {
            var newNode = new EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5>(handler, priority, once);
            if (mFirstNode == null)
            {
                mFirstNode = newNode;
            }
            else
            {
                //既然已经存在第一个节点，就必定存在尾节点
                mFirstNode.Enqueue(newNode);
                mFirstNode = newNode.FirstNode;
            }
            return newNode;
        }

        /// <summary>
        /// Same steps for a handler that receives one EventRelated value instead of the typed
        /// arguments.
        /// </summary>
        internal EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> _AddHandler(Handler<EventRelated> handler, int priority, bool once)
        {
            var newNode = new EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5>(handler, priority, once);
            if (mFirstNode == null)
            {
                mFirstNode = newNode;
            }
            else
            {
                //既然已经存在第一个节点，就必定存在尾节点
                mFirstNode.Enqueue(newNode);
                mFirstNode = newNode.FirstNode;
            }
            return newNode;
        }

        /// <summary>
        /// Searches for the node that wraps this delegate, starting at the head. If Find returns
        /// null, RemoveNode reports false, so removing an unknown or already removed handler just
        /// returns false.
        /// </summary>
        protected bool _RemoveHandler(Handler handler)
        {
            if (HasHandler)
            {
                return RemoveNode(mFirstNode.Find(handler));
            }
            return false;
        }

        protected bool _RemoveHandler(Handler<TArg1> handler)
        {
            if (HasHandler)
            {
                return RemoveNode(mFirstNode.Find(handler));
            }
            return false;
        }

        protected bool _RemoveHandler(Handler<TArg1, TArg2> handler)
        {
            if (HasHandler)
            {
                return RemoveNode(mFirstNode.Find(handler));
            }
            return false;
        }

        protected bool _RemoveHandler(Handler<TArg1, TArg2, TArg3> handler)
        {
            if (HasHandler)
            {
                return RemoveNode(mFirstNode.Find(handler));
            }
            return false;
        }

        protected bool _RemoveHandler(Handler<TArg1, TArg2, TArg3, TArg4> handler)
        {
            if (HasHandler)
            {
                return RemoveNode(mFirstNode.Find(handler));
            }
            return false;
        }

        protected bool _RemoveHandler(Handler<TArg1, TArg2, TArg3, TArg4, TArg5> handler)
        {
            if (HasHandler)
            {
                return RemoveNode(mFirstNode.Find(handler));
            }
            return false;
        }

        protected bool _RemoveHandler(Handler<EventRelated> handler)
        {
            if (HasHandler)
            {
                return RemoveNode(mFirstNode.Find(handler));
            }
            return false;
        }

        /// <summary>
        /// A locked node is only marked for delayed removal and stays in the chain, yet the call
        /// still returns true. Otherwise Dequeue unlinks the node and returns the head to use from
        /// then on, which changes when the removed node was the head, and the node is then
        /// disposed.
        /// </summary>
        private bool RemoveNode(EventHandlerWrap<TArg1, TArg2, TArg3, TArg4, TArg5> node)
        {
            if (node != null)
            {
                if (node.IsLocked)
                {
                    node.DelayDequeue();//延迟移除 记下当前next位置
                }
                else
                {
                    //有可能Handler是执行一次性
                    //或者是首节点而不是新添加的节点(头尾会改变)
                    mFirstNode = node.Dequeue();
                    node.Dispose();
                }
                return true;
            }
            return false;
        }
        #endregion

        #region 外部移除
        /**<summary>移除触发器</summary>*/
        public bool RemoveHandler(Handler handler) { return _RemoveHandler(handler); }

        /**<summary>移除触发器</summary>*/
        public bool RemoveHandler(Handler<EventRelated> handler) { return _RemoveHandler(handler); }
        #endregion

        #region Common
        /// <summary>
        /// Exterminate is called on the head to tear down the whole chain, and the head is then
        /// cleared so HasHandler reads false; on an empty event the call does nothing.
        /// </summary>
        public void RemoveAllHandlers()
        {
            if (HasHandler)
            {
                mFirstNode.Exterminate();
                mFirstNode = null;
            }
        }
        /// <summary>
        /// Virtual so subclasses can release more. The base only drops the handlers and leaves
        /// Enabled as it is, so a disposed event can still accept new handlers through _AddHandler.
        /// </summary>
        public virtual void Dispose()
        {
            if (HasHandler)
            {
                RemoveAllHandlers();
            }
        }
        #endregion
    }
}

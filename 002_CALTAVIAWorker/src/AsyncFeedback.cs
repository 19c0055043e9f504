/*
 * Defines the feedback contract for asynchronous jobs: a success or error state, plus an optional
 * typed result. The sealed implementation keeps the result in a volatile object field. Result can
 * be read any number of times, while TakeResult hands the value out once and clears it. Succeed(T)
 * stores the result before calling the base Succeed. The & and | operators combine results with
 * other Yieldables into WaitAll or WaitOne waits that a coroutine can yield directly.
 */
using CALTAVIA.Common;

namespace CALTAVIA.Worker
{
    namespace Yield
    {
        /// <summary>
        /// 异步作业返回的统一接口
        /// </summary>
        public interface AsyncFeedback: Yieldable
        {
            /// <summary>
            /// 是否执行成功
            /// </summary>
            bool Successful { get; }


            /// <summary>
            /// 是否出错了
            /// </summary>
            bool Erring { get; }

            /// <summary>
            /// 错误信息
            /// </summary>
            ErrorMsg ErrorMsg { get; }
        }


        /// <summary>
        /// 可以操作异步作业的反馈
        /// </summary>
        public interface AsyncResult<T>: AsyncFeedback
        {
            /// <summary>
            /// 提取结果信息
            /// </summary>
            T TakeResult();
        }
        
        /// <summary>
        /// 异步别返回的反馈接口
        /// </summary>
        public sealed class AsyncResultImpl<T> : AsyncFeedbackImpl, AsyncResult<T>
        {
            /// <summary>
            /// Returns this instance typed as the interface, which is how callers reach the
            /// explicitly implemented TakeResult.
            /// </summary>
            public AsyncResult<T> I { get { return this; } }

            /// <summary>
            /// Declared as object rather than T because C# does not allow volatile on an
            /// unconstrained generic type parameter; value types are boxed here.
            /// </summary>
            private volatile object mResult;
            /// <summary>
            /// 直接访问结果信息，这不会清空掉结果信息。
            /// </summary>
            public T Result {
                // A null field, because the value was never set or was already taken, reads as
                // default(T), for example 0 when T is int.
                get {
                    //不能这样写：'(T)mResult'
                    return mResult.IsNull() ? default(T) : (T)mResult;
                }
            }

            public AsyncResultImpl(T result=default(T)) {
                mResult = result;
            }
            
            T AsyncResult<T>.TakeResult() {
                T ret = (T)mResult;
                // Clearing the field makes the take one-shot: after this, Result returns
                // default(T) until SetResult or Succeed stores a new value.
                mResult = null;
                return ret;
            }

            public void SetResult(T result) {
                mResult = result;
            }

            public void Succeed(T result) {
                // The value is stored first, so it is already in place when the base Succeed marks
                // the job successful.
                mResult = result;
                Succeed();
            }

            //将这些操作符重定向到Jobs类，是为了可以直接用yield语句，
            //而不需要象Jobs.WaitAll(...)或Jobs.Wait(...)这么写
            public static WaitAll operator & (AsyncResultImpl<T> a, AsyncResultImpl<T> b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (AsyncResultImpl<T> a, AsyncResultImpl<T> b) {
                return Jobs.WaitOne(a, b);
            }

            public static WaitAll operator & (AsyncResultImpl<T> a, Yieldable b) {
                return Jobs.WaitAll(a, b);
            }

            public static WaitOne operator | (AsyncResultImpl<T> a, Yieldable b) {
                return Jobs.WaitOne(a, b);
            }
        }
    }
}

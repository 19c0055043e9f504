/*
 * Contract for observables that can drop listeners separately from full disposal.
 */
using System;
namespace CALTAVIA.Event.Observable
{
    public interface Observable : IDisposable
    {
        /// <summary>
        /// 清理监听动作，与IDisposable的接口不同，IDisposable中的Dispose彻底释放所有资源
        /// </summary>
        void ClearUpObs();
    }
}

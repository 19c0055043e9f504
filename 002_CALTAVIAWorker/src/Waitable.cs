namespace CALTAVIA.Worker
{
    /// <summary>
    /// 可等待的作业
    /// </summary>
    public interface Waitable
    {
        /// <summary>
        /// 作业是否已完成或已取消
        /// </summary>
        bool Finished { get; }
    }

    /// <summary>
    /// 交出主控权
    /// </summary>
    public interface Yieldable: Common.Cancelable, Waitable
    {
        /// <summary>
        /// 是否启动新的作业来处理
        /// 
        /// <para>
        /// <b>注意：</b>当这个值为false的时候，程序会忽略交出的Yieldable来继续执行.
        /// </para>
        /// </summary>
        bool FinishJob { get; }
        
        /// <summary>
        /// 每隔一帧主循环会执行此方法
        /// </summary>
        void OnFrame();
    }


    /// <summary>
    /// 内部接口
    /// </summary>
    internal interface YieldableInternal: Yieldable
    {
        /// <summary>
        /// 交出执行权后，之后的逻辑都放到这里实现
        /// 
        /// <para>
        /// 此方法被调用后，可以认为Coroutine已经yield return
        /// </para>
        /// </summary>
        void OnYield(WorkerDriver driver);
    }
}

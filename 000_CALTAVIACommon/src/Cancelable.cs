namespace CALTAVIA.Common
{
    /// <summary>
    /// 可取消的
    /// </summary>
    public interface Cancelable
    {
        /// <summary>
        /// 是否已取消
        /// </summary>
        bool Canceled { get; }

        /// <summary>
        /// 取消
        /// </summary>
        void Cancel();
    }
}

namespace Evmedex
{
    /// <summary>
    /// 池接口
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IPool<T>
    {
        /// <summary>
        /// 租
        /// </summary>
        /// <returns></returns>
        T Get();

        /// <summary>
        /// 还
        /// </summary>
        /// <param name="value"></param>
        void Return(T value);
    }
}

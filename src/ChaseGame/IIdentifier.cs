namespace ChaseGame
{
    /// <summary>
    /// 一意に特定する要素
    /// </summary>
    /// <typeparam name="T">id の型</typeparam>
    public interface IIdentifier<T>
    {
        /// <summary>
        /// ユニークなID
        /// </summary>
        T Identifier { get; }
    }
}

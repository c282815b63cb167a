using uStorage.Data;
namespace uStorage.Command
{
    /// <summary>
    /// Использовать если в команде требуется транспортировка данных
    /// </summary>
    /// <example>
    /// class Result:<see cref="CommandWithReturnValue{T}"/>
    /// {
    ///     public Result():<see cref="CommandWithReturnValue{T}"/>() { }
    /// 
    ///     internal override void ExecuteCore() // Real execution
    ///     {
    ///         returnValue = ...;
    ///     }
    /// }
    /// </example>
    /// <typeparam name="T">Возвращаемый параметр</typeparam>
    public abstract class CommandWithReturnValue<T> : BaseCommand
    {
        /// <summary>
        /// Left at default(T) until ExecuteCore assigns it.
        /// </summary>
        protected T returnValue;
        public CommandWithReturnValue(DbBase obj) : base(obj) { }

        /// <summary>
        /// Получить результат выполнения команды
        /// </summary>
        /// <returns></returns>
        internal T GetReturnValue()
        {
            return returnValue;
        }
    }
}

namespace BrivaTia
{
    /// <summary>
    /// Holds a strong reference to a value so that it won't be collected by the garbage collector.
    /// </summary>
    internal class ValueHolder<T>
    {
        private readonly T value;

        /// <summary>
        /// Keeps a strong reference to the given value.
        /// </summary>
        public ValueHolder(T value)
        {
            // While this holder is reachable, the value cannot be collected, even if only weak
            // references point to it elsewhere.
            this.value = value;
        }

        /// <summary>
        /// Returns the held value.
        /// </summary>
        public T Get()
        {
            return this.value;
        }
    }
}

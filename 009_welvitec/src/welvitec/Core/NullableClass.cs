namespace welvitec.Core
{
    /// <summary>
    /// A mutable box around a value, so that lambdas can write a result into it.
    /// </summary>
    public class NullableClass<T>
    {
        public NullableClass(T value)
        {
            this.Value = value;
        }

        public T Value { get; set; }

        public static implicit operator NullableClass<T>(T value)
        {
            return new NullableClass<T>(value);
        }

        public override string ToString()
        {
            return this.Value == null ? "" : this.Value.ToString();
        }
    }
}

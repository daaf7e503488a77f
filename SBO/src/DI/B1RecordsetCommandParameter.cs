namespace SBO.DI
{
    /// <summary>
    /// A value for the parameter @Name of a <see cref="B1RecordsetCommand"/>.
    /// </summary>
    public class B1RecordsetCommandParameter
    {
        /// <param name="name">The parameter name, with or without the leading "@"</param>
        /// <param name="value">Text, a number, a bool (stored as Y/N), an enum (its number), a date, or null</param>
        public B1RecordsetCommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}

namespace Belvador
{
    /// <summary>
    /// One named value of a decoded reading.
    /// </summary>
    public class Datum
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public Datum(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}

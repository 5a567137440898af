namespace InTouch.Domain
{
    /// <summary>
    /// Read model for raw SQL: a row id and its Date column as stored (text in old databases).
    /// </summary>
    public class RawDateReader
    {
        public int Id { get; set; }
        public string Date { get; set; }
    }
}

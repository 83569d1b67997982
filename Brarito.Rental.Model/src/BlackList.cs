namespace Brarito.Rental.Model
{
    /// <summary>
    /// One row of the card block list.
    /// </summary>
    public class BlackList
    {
        public string Key { get; set; }

        public string PatternHash { get; set; }

        public BlackListType BlacklistTypeID { get; set; }

        public string Value { get; set; }
    }

    public enum BlackListType
    {
    }
}

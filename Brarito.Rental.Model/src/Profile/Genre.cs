/*
 * ILuaKeyValue record holding a genre's id and name alongside Key and Value.
 */
namespace Brarito.Rental.Model.Profile
{
    public class Genre : ILuaKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public long GenreId { get; set; }
        public string GenreName { get; set; }
    }
}

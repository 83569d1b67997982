namespace Brarito.Rental.Model.Profile
{
    /// <summary>
    /// Profile lookup entry exposed through ILuaKeyValue alongside its banner id and name.
    /// </summary>
    public class Banner : ILuaKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public long BannerId { get; set; }
        public string BannerName { get; set; }

        /// <summary>
        /// For a product banner of the browse tiles: its kind, its brush and the resource of its text.
        /// </summary>
        public Browse.BannerType BannerType { get; set; }
        public string BannerStyleName { get; set; }
        public string TextResourceName { get; set; }
    }
}

namespace Brarito.Core
{
    /// <summary>
    /// The kiosk's store settings. Its callers (028, 030, 034) share no other namespace that could hold it.
    /// </summary>
    public partial interface IStoreServices
    {
        string StoreNumberString { get; set; }
    }
}

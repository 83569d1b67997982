namespace Brarito.Rental.Services.KioskClientService.Dual
{
    /// <summary>
    /// A Dual response from refresh which does not return a payload
    /// </summary>
    public class RefreshResponse : Brarito.Rental.Services.App.ApiBaseResponse, Brarito.Rental.Model.KioskClientService.Dual.IRefreshResponse
    {
    }
    
    /// <summary>
    /// A Dual response from UpdateTitles 
    ///    Which returns a dictionary of titleID:availableCount  ( INT: INT)
    /// </summary>
    public class UpdateTitlesResponse : Brarito.Rental.Services.App.ApiBaseResponse, Brarito.Rental.Model.KioskClientService.Dual.IUpdateTitlesResponse
    {
        /// <summary>
        /// This starts as an empty dictionary, so a response with no titles gives no entries rather
        /// than null. Keys are title ids and values are available counts.
        /// </summary>
        public System.Collections.Generic.Dictionary<long, int> TitlesCount { get; set; } = new System.Collections.Generic.Dictionary<long, int>();
    }

    /// <summary>
    /// A Dual response which returns the list of ids in stock.
    /// </summary>
    public class InStockInOtherResponse : Brarito.Rental.Services.App.ApiBaseResponse, Brarito.Rental.Model.KioskClientService.Dual.IInStockInOtherResponse
    {
        /// <summary>
        /// This starts empty, so a response that lists no ids still gives a usable list.
        /// </summary>
        public System.Collections.Generic.List<long> InStock { get; set; } = new System.Collections.Generic.List<long>();
    }    
}

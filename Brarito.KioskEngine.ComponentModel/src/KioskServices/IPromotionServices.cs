/*
 * Contract for checking a store's promotion codes, with switches for live calls and simulated
 * faults.
 */
namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
  public interface IPromotionServices
  {
    void Reset();

    /// <summary>
    /// The result arrives through the callback, not a return value.
    /// </summary>
    void ValidatePromotionCode(
      string storeNumber,
      string promotionCode,
      RemoteServiceCallback completeCallback);

    bool LiveCall { get; set; }

    string[] PromoCodes { get; set; }

    bool SimulateServerBusyError { get; set; }

    bool SimulateCommunicationsFailure { get; set; }

    bool CanSwitch();
  }
}

namespace Brarito.KioskEngine.ComponentModel
{
    /// <summary>
    /// Local user accounts that expire after a number of days.
    /// </summary>
    public interface ISecurityService
    {
        bool CreateUser(string userName, string password, int numberOfDaysToExpire);
        bool Authenticate(string userName, string password);
        bool RemoveUser(string userName);
        bool UserExists(string userName, out bool isAccountLocked);
        bool SlideExpirationDate(string userName, int numberOfDays);
    }
}

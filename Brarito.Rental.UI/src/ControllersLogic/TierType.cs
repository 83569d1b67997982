namespace Brarito.Rental.UI.ControllersLogic
{
    /// <summary>
    /// The perks membership tiers; Base to Legend are also the indexes of the tier list.
    /// </summary>
    public enum TierType
    {
        None = -1,
        Base,
        Star,
        Superstar,
        Legend,
        Preferred,
        SuperStar = Superstar
    }
}

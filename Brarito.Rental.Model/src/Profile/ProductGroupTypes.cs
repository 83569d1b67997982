namespace Brarito.Rental.Model.Profile
{
    /// <summary>
    /// The kinds of product groups in the profile data: a title with its formats (1), discs stacked as one product,
    /// and the stacking groups of the workaround list.
    /// </summary>
    public enum ProductGroupTypes
    {
        Title = 1,
        Stacking = 2,
        StackingWorkaround = 3
    }
}

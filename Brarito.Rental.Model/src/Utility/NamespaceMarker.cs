namespace Brarito.Rental.Model.Utility
{
	/// <summary>
	/// ControlPanelViewController.cs, FieldMaintenanceService.cs import this namespace but use none of its types; this type makes
	/// the namespace exist.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}

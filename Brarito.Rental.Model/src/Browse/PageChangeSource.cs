/*
 * Names the causes of a browse page change, such as a button click.
 */
namespace Brarito.Rental.Model.Browse
{
	public enum PageChangeSource
	{
		Automatic,
		ButtonClick,
		Code,
		Command,
		NativeController,
		Other,
		PageNumber,
		ProgramCode,
		UserGroupSelection
	}
}

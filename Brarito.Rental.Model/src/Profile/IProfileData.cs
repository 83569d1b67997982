namespace Brarito.Rental.Model.Profile
{
	/// <summary>
	/// The profile data store: a staged profile is activated, then loaded.
	/// </summary>
	public interface IProfileData
	{
		bool HasStaged();
		void Activate();
		IProfileDataInstance LoadDataInstance();
	}
}

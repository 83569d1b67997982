/*
 * One opted-in offer held as plain data: callers depend on the interface, and the class is a
 * property bag with no logic or checks. Nothing here keeps CurrentValue, MaxValue and
 * RemainderValue consistent with each other; that is left to whoever fills the object.
 */
using System;

namespace Brarito.Rental.Model.Personalization
{
	/// <summary>
	/// A loyalty challenge the customer has opted in to, with its progress.
	/// </summary>
	public interface IAcceptedOffer
	{
		string Code { get; set; }
		string Name { get; set; }
		string Description { get; set; }
		string Status { get; set; }
		string Partner { get; set; }
		/// <summary>
		/// The four dates are nullable; null means the date is not set.
		/// </summary>
		DateTime? StartDate { get; set; }
		DateTime? EndDate { get; set; }
		DateTime? OptedInDate { get; set; }
		DateTime? CompleteDate { get; set; }
		string TimeToComplete { get; set; }
		int ShowInBannerPriority { get; set; }
		string LegalInformation { get; set; }
		string ProgressTrackerCode { get; set; }
		int CurrentValue { get; set; }
		int MaxValue { get; set; }
		int RemainderValue { get; set; }
		string EndValueText { get; set; }
	}

	/// <summary>
	/// Plain implementation: every member is an auto-property that stays null or zero until it is
	/// set.
	/// </summary>
	public class AcceptedOffer : IAcceptedOffer
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Status { get; set; }
		public string Partner { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public DateTime? OptedInDate { get; set; }
		public DateTime? CompleteDate { get; set; }
		public string TimeToComplete { get; set; }
		public int ShowInBannerPriority { get; set; }
		public string LegalInformation { get; set; }
		public string ProgressTrackerCode { get; set; }
		public int CurrentValue { get; set; }
		public int MaxValue { get; set; }
		public int RemainderValue { get; set; }
		public string EndValueText { get; set; }
	}
}

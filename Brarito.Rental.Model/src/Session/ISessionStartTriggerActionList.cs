using System.Collections.Generic;

namespace Brarito.Rental.Model.Session
{
	/// <summary>
	/// The actions that started the session, in order.
	/// </summary>
	public interface ISessionStartTriggerActionList : IList<ISessionStartTriggerAction>
	{
	}
}

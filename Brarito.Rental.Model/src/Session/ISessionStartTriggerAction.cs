/*
 * One session-starting action: its name and whether it began a timed session.
 */
namespace Brarito.Rental.Model.Session
{
	public interface ISessionStartTriggerAction
	{
		string Name { get; set; }
		bool StartedTimedSession { get; set; }
	}
}

/*
 * Records what started a session and whether it began a timed session; ToString yields the name,
 * or an empty string when none is set.
 */
using Brarito.Rental.Model.Session;

namespace Brarito.Rental.Services.Session
{
  public class SessionStartTriggerAction : ISessionStartTriggerAction
  {
    public string Name { get; set; }

    public bool StartedTimedSession { get; set; }

    public override string ToString()
    {
      return Name ?? "";
    }
  }
}

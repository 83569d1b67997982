/*
 * Reports the result of homing the axes: success, the axis that failed, and an error list; only
 * this assembly sets the first two, and Dispose clears the list once.
 */
using System;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
  public class HomeAxesResult : IDisposable
  {
    #region Destruction

    private bool m_disposed;
    public void Dispose()
    {
      if ( m_disposed )
        return;
      m_disposed = true;
      m_errorList.Clear();
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Properties

    public bool Succeded { get; internal set; }
    public Axis FailedAxis { get; internal set; }

    #endregion

    #region Error properties

    private ErrorList m_errorList = new ErrorList();
    public ErrorList ErrorList { get { return m_errorList; } }
    #endregion
  }
}

/*
 * Communication modes used inside the framework: none, legacy or channel.
 */
namespace Brarito.HAL.Controller.Framework
{
  internal enum CommMode
  {
    None,
    Legacy,
    Channel
  }
}

/*
 * Holds a variable's name together with counts of its uses and definitions.
 */
using Brarito.HAL.Controller.Framework;
using Brarito.HAL.Core;

namespace Brarito.HAL.Script.Framework
{
  internal class Variable
  {
    internal string Name { get; set; }
    internal int Uses { get; set; }
    internal int Defs { get; set; }
  }
}

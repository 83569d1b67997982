/*
 * Six roller positions valued 1 to 6, so default zero matches no member.
 */
namespace Brarito.HAL.Controller.Framework
{
  public enum RollerPosition
  {
    Position1 = 1,
    Position2 = 2,
    Position3 = 3,
    Position4 = 4,
    Position5 = 5,
    Position6 = 6
  }
}

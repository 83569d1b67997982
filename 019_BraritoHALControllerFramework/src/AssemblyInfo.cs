using System.Runtime.CompilerServices;

// The HAL service's programs (022's HalProgram) work on the inventory's slots.
[assembly: InternalsVisibleTo("Brarito.HAL.Script.Framework")]

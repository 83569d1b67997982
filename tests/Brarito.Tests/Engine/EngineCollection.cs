using Xunit;

namespace Brarito.Tests.Engine
{
    /// <summary>
    /// Tests of the Lua host share its singletons; the engine's run loop is a WinForms message loop, which must not
    /// run beside other tests' forms (Mono's X11 driver).
    /// </summary>
    [CollectionDefinition("Kiosk engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }
}

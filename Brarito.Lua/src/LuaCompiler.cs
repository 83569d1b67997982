namespace Brarito.Lua
{
    /// <summary>
    /// Describes the Lua runtime behind a <see cref="LuaVirtualMachine"/>.
    /// </summary>
    public sealed class LuaCompiler
    {
        internal LuaCompiler(string version, string architecture)
        {
            Version = version;
            Architecture = architecture;
        }

        public string Version { get; }
        public string Architecture { get; }
    }
}

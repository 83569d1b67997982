namespace Brarito.Lua
{
    /// <summary>
    /// The position the debugger saw last: the chunk name and the line about to run.
    /// </summary>
    public sealed class LuaDebugInfo
    {
        internal LuaDebugInfo(string fileName, int line)
        {
            FileName = fileName;
            Line = line;
        }

        public string FileName { get; }
        public int Line { get; }
    }
}

namespace Brarito.HAL.Script.Framework
{
    /// <summary>
    /// A job written in C# rather than in script; it reports through the active context.
    /// </summary>
    public abstract class NativeJobAdapter
    {
        public void Execute()
        {
            ExecuteInner();
        }

        protected abstract void ExecuteInner();
    }
}

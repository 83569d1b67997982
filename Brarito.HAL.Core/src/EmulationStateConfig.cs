/*
 * Base for emulated-state settings; the public GetValue and SetOption pass straight through to the
 * subclass's GetEmulated and ProcessOption.
 */
namespace Brarito.HAL.Core
{
    public abstract class EmulationStateConfig
    {
        public object GetValue(string name)
        {
            return GetEmulated(name);
        }

        public bool SetOption(string name, params object[] value)
        {
            return ProcessOption(name, value);
        }

        protected abstract object GetEmulated(string name);

        protected abstract bool ProcessOption(string name, object[] value);
    }
}

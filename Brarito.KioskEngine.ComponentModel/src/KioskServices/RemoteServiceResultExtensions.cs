namespace Brarito.KioskEngine.ComponentModel.KioskServices
{
    public static class RemoteServiceResultExtensions
    {
        /// <summary>
        /// The named property of the result as T; default(T) when it is missing or of another type.
        /// </summary>
        public static T GetProperty<T>(this IRemoteServiceResult result, string name)
        {
            return result.Properties.TryGetValue(name, out object value) && value is T typed ? typed : default(T);
        }
    }
}

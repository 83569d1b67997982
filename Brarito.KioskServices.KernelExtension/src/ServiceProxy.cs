/*
 * Answers name-keyed property reads and method calls by forwarding a few recognized names to
 * shared service singletons, returning default or null otherwise.
 */
using System.Collections.Generic;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;

namespace Brarito.KioskServices.KernelExtension
{
    public class ServiceProxy : IServiceProxy
    {
        public T GetProperty<T>(string name)
        {
            // Any name other than the two checked, including null, yields default(T).
            if (name == "IsStandAlone")
                return (T) (object) ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
            return name == "Url" ? (T) (object) KioskServicesProxy.Instance.Url : default(T);
        }

        public void SetProperty<T>(string name, T value)
        {
        }

        /// <summary>
        /// Only ExecuteMessage is forwarded, using parms[0], so at least one argument is required.
        /// </summary>
        public object ExecuteMethod(string name, params object[] parms) => name != "ExecuteMessage"
            ? (object) null
            : (object) (IDictionary<string, object>) KioskServicesProxy.Instance.ExecuteMessage(parms[0]);
    }
}

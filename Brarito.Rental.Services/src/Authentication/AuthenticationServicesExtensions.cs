/*
 * Registers authentication support with a service locator: one extension method creates an
 * AuthenticationServices object and adds it under the IAuthenticationServices interface type.
 */
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Services.Container;
using Brarito.Rental.Model.Authentication;
using Brarito.Rental.Services.DataAccess.Repository;
using Brarito.Rental.Services.Configuration;
using Brarito.Rental.Services.Session;
using System.Security;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskSignin;
using Brarito.Rental.Model.KioskClientService;

namespace Brarito.Rental.Services.Authentication
{
    public static class AuthenticationServicesExtensions
    {
        /// <summary>
        /// Each call builds a new instance, and consumers later look it up by the interface type
        /// rather than the concrete class.
        /// </summary>
        public static void AddAuthenticationServices(this ServiceLocator locator) =>
            locator.AddService(typeof(IAuthenticationServices), new AuthenticationServices());
    }
}

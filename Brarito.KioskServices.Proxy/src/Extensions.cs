using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskServices.Proxy
{
    internal static class Extensions
    {
        /// <summary>
        /// Converts rental model errors into kiosk engine errors; returns null when there are none.
        /// </summary>
        public static ErrorList ToKEComponentModelErrors(this List<Brarito.Rental.Model.Error> source)
        {
            // Null rather than an empty list is the "no errors" signal; callers test for null
            // before copying errors into a result.
            ErrorList errors = null;

            // A null or empty source both yield null, so callers never see an empty ErrorList from
            // this method.
            if (source != null && source.Count > 0)
            {
                errors = new ErrorList();
                foreach (Brarito.Rental.Model.Error error in source)
                    errors.Add(Brarito.KioskEngine.ComponentModel.Error.NewError(error.Code, error.Message, (string)null));
            }

            return errors;
        }
    }
}

/*
 * Reads the TitleFamilyAttribute on a TitleType member and returns its family, or null when the
 * member has no such attribute or the value matches no named member.
 */
using Brarito.Rental.Model.KioskProduct;
using System;
using System.Linq;
using System.Reflection;

namespace Brarito.Rental.Services
{
    public static class EnumExtensions
    {
        public static TitleFamily? GetTitleFamily(this TitleType val)
        {
            Type type = val.GetType();
            TitleFamilyAttribute customAttribute = type.GetMember(val.ToString()).FirstOrDefault()?.GetCustomAttribute<TitleFamilyAttribute>(false);
            return customAttribute?.TitleFamily;
        }
    }
}

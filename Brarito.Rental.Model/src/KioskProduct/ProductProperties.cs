using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;

namespace Brarito.Rental.Model.KioskProduct
{
    /// <summary>
    /// How a title type is named on screen: by its resource when the view's resources hold one, else by its display
    /// name.
    /// </summary>
    public class TitleTypeProperty
    {
        public TitleTypeProperty(string nameResource, string name)
        {
            NameResource = nameResource;
            Name = name;
        }

        public string NameResource { get; }
        public string Name { get; }

        public string GetName(ResourceManager resourceManager)
        {
            return (NameResource != null ? resourceManager?.GetString(NameResource) : null) ?? Name;
        }

        /// <summary>
        /// Other names of the type, comma-separated, that a product name may end with; none are kept.
        /// </summary>
        public string GetAlternateNames(ResourceManager resourceManager)
        {
            return null;
        }
    }

    public static class TitleTypeProperties
    {
        private static readonly Dictionary<TitleType, string> Resources = new Dictionary<TitleType, string>
        {
            { TitleType.DVD, "dvd" },
            { TitleType.BluRay, "bluray_tm" },
            { TitleType.FourKUhd, "_4k_uhd" },
        };

        /// <summary>
        /// Every title type, named by its [Display] name or else its own.
        /// </summary>
        public static readonly Dictionary<TitleType, TitleTypeProperty> Properties = Enum.GetValues(typeof(TitleType)).Cast<TitleType>().Distinct()
            .ToDictionary(type => type, type => new TitleTypeProperty(Resources.TryGetValue(type, out string resource) ? resource : null,
                typeof(TitleType).GetField(type.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false).Cast<DisplayAttribute>().FirstOrDefault()?.Name ?? type.ToString()));
    }

    /// <summary>
    /// A rating's code, the name shown and what it means.
    /// </summary>
    public class RatingsProperty
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public static class RatingsProperties
    {
        public static readonly Dictionary<Ratings, RatingsProperty> Properties = new Dictionary<Ratings, RatingsProperty>
        {
            { Ratings.G, new RatingsProperty { Code = "G", Name = "G", Description = "General Audiences" } },
            { Ratings.PG, new RatingsProperty { Code = "PG", Name = "PG", Description = "Parental Guidance Suggested" } },
            { Ratings.PG13, new RatingsProperty { Code = "PG13", Name = "PG-13", Description = "Parents Strongly Cautioned" } },
            { Ratings.R, new RatingsProperty { Code = "R", Name = "R", Description = "Restricted" } },
            { Ratings.NR, new RatingsProperty { Code = "NR", Name = "NR", Description = "Not Rated" } },
            { Ratings.NotRated, new RatingsProperty { Code = "NotRated", Name = "Not Rated", Description = "Not Rated" } },
        };
    }

    /// <summary>
    /// A genre as the title details list it.
    /// </summary>
    public class GenresProperty
    {
        public string Description { get; set; }
    }

    public static class GenresProperties
    {
        /// <summary>
        /// Every genre, described by its name in words ("ActionAdventure" as "Action Adventure", "Sci_Fi_Fantasy" as
        /// "Sci Fi Fantasy").
        /// </summary>
        public static readonly Dictionary<Genres, GenresProperty> Properties = Enum.GetValues(typeof(Genres)).Cast<Genres>()
            .ToDictionary(genre => genre, genre => new GenresProperty { Description = Regex.Replace(genre.ToString().Replace('_', ' '), "(?<=[a-z])(?=[A-Z0-9])", " ") });
    }
}

/*
 * Adds a case-insensitive property lookup to JToken, using invariant-culture, ignore-case key
 * comparison.
 */
using Newtonsoft.Json.Linq;
using System;

namespace KioskClientService.API.Services.Campaigns
{
  internal static class JTokenExtensions
  {
    public static JToken GetCaseInsensitveKeyValue(this JToken source, string key)
    {
      return (source as JObject).GetValue(key, StringComparison.InvariantCultureIgnoreCase);
    }
  }
}

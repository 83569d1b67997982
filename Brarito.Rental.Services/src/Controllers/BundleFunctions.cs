/*
 * Reads XML tables from the resource bundle into flat name-to-value dictionaries and exposes the
 * bundle's culture filter. GetDictionary turns every column element of every row into one entry,
 * and GetDictionaryStringValue looks up a single key in that result.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Services.Controllers
{
  public class BundleFunctions
  {
    public static string GetDictionaryStringValue(string dictionaryName, string key)
    {
      string returnValue = null;
      if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(dictionaryName))
      {
        Dictionary<string, object> dict = GetDictionary(dictionaryName);
        if (dict != null)
        {
          object rawObj = null;
          if (dict.TryGetValue(key, out rawObj))
          {
            // A value that the column's type attribute converted to a non-string type yields null
            // here, as do a missing key, a missing dictionary or an empty argument.
            returnValue = rawObj as string;
          }
        }
      }
      return returnValue;
    }

    public static Dictionary<string, object> GetDictionary(string name)
    {
      var bundleSvc = ServiceLocator.Instance.GetService<IResourceBundleService>();
      var node = bundleSvc.GetXml(name);
      if (node == null)
      {
        return null;
      }
      var rows = node.SelectNodes("row");
      if (rows == null)
      {
        return null;
      }
      var dict = new Dictionary<string, object>();
      foreach (XmlNode row in rows)
      {
        var columns = row.SelectNodes("column");
        if (columns == null)
        {
          continue;
        }
        foreach (XmlNode col in columns)
        {
          var key = col.GetAttributeValue<string>("name");
          // The column's text is the value; it stays a string unless a type attribute names a type
          // to convert it to.
          object value = col.GetNodeValue<string>(string.Empty);
          var typeValue = col.GetAttributeValue<string>("type");
          if (!String.IsNullOrEmpty(typeValue))
          {
            var typeName = typeValue.ToType();
            if (typeName != null)
            {
              value = ConversionHelper.ChangeType(value, typeName);
            }
          }
          // All rows share one dictionary, so a column name repeated in a later row overwrites the
          // earlier value.
          dict[key] = value;
        }
      }
      return dict;
    }

    public static string GetCulture()
    {
      var bundleSvc = ServiceLocator.Instance.GetService<IResourceBundleService>();
      // ComingSoonViewController compares this value with "es-MX" to choose larger font styles.
      return bundleSvc.Filter["culture"];
    }
  }
}

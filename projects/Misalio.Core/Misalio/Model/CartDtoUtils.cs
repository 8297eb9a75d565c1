/*
 * Typed read and write helpers over the loosely typed dictionaries that Cart stores as JSON. Each
 * getter returns the caller's default when the key is absent or holds an unexpected type, so a
 * malformed entry yields the default value.
 */
using System;
using System.Collections.Generic;
using Misalio.Core.Models;

namespace Misalio.Model;

internal static class DtoUtils
{
   public static string GetString(this Dictionary<string, object> self, string key, string defaultValue)
   {
      if(self.TryGetValue(key, out var itemObj))
      {
         if(itemObj is string s1)
         {
            return s1;
         }
      }

      return defaultValue;
   }

   public static void WriteString(this Dictionary<string, object> self, string key, string value)
   {
      self[key] = value;
   }

   public static int GetInt(this Dictionary<string, object> self, string key, int defaultValue)
   {
      if(self.TryGetValue(key, out var itemObj))
      {
         // Int, double and float values are all accepted, so numbers decoded as floating point
         // still read. A stored 2.9 truncates to 2, and other numeric types such as long return
         // the default.
         if(itemObj is int i1)
         {
            return i1;
         }
         if(itemObj is double d1)
         {
            return (int) d1;
         }
         if(itemObj is float f1)
         {
            return (int) f1;
         }
      }

      return defaultValue;
   }

   public static void WriteInt(this Dictionary<string, object> self, string key, int value)
   {
      self[key] = value;
   }

   public static bool GetBool(this Dictionary<string, object> self, string key, bool defaultValue)
   {
      if(self.TryGetValue(key, out var itemObj))
      {
         if(itemObj is bool i1)
         {
            return i1;
         }
      }

      return defaultValue;
   }

   public static void WriteBool(this Dictionary<string, object> self, string key, bool value)
   {
      self[key] = value;
   }

   public static T GetEnum<T>(this Dictionary<string, object> self, string key, T defaultValue) where T : struct, IConvertible
   {
      if(typeof(T).IsEnum == false)
      {
         return defaultValue;
      }

      if(self.TryGetValue(key, out var itemObj))
      {
         // An int is converted without a range check, so an undefined number becomes an enum value
         // with no name.
         if(itemObj is int value1)
         {
            return (T) Enum.ToObject(typeof(T), value1);
         }

         if(itemObj is string s1)
         {
            // Strings parse case-insensitively, and a string that fails to parse gives the
            // default.
            return Enum.TryParse<T>(s1, true, out var result) == false ? defaultValue : result;
         }
      }

      return defaultValue;
   }

   public static void WriteEnum<T>(this Dictionary<string, object> self, string key, T value)
      where T : struct, IConvertible
   {
      if(typeof(T).IsEnum == false)
      {
         return;
      }

      // Stores the enum's name rather than its number; a non-enum T writes nothing.
      self[key] = value.ToString();
   }
}

/*
 * Converts objects to and from JSON with System.Text.Json under one shared option set that also
 * handles public fields, which the response models use instead of properties. Values declared as
 * object are read into plain .NET values by PlainObjectConverter and written by their runtime
 * type, so anonymous request bodies keep their members. DecodeOrNull turns malformed input into
 * null so callers test for null rather than catch.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Misalio.Model;

public static class AKJson
{
   private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
   {
      IncludeFields = true,
      Converters = { new PlainObjectConverter() }
   };

   public static string Encode(object value) => JsonSerializer.Serialize(value, Options);

   /// <summary>
   /// Malformed JSON or a shape that does not fit T raises JsonException, which becomes null; the
   /// JSON literal null also gives null.
   /// </summary>
   public static T DecodeOrNull<T>(string json) where T : class
   {
      try
      {
         return JsonSerializer.Deserialize<T>(json, Options);
      }
      catch(JsonException)
      {
         return null;
      }
   }

   // numbers come back as int or double, objects as dictionaries, arrays as lists
   private class PlainObjectConverter : JsonConverter<object>
   {
      /// <summary>
      /// A number that fits in Int32 comes back as int, otherwise as double: 3 gives int 3, while
      /// 3.5 and 3000000000 give doubles.
      /// </summary>
      public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
         reader.TokenType switch
         {
            JsonTokenType.String => reader.GetString(),
            JsonTokenType.Number => reader.TryGetInt32(out var i) ? (object)i : reader.GetDouble(),
            JsonTokenType.True or JsonTokenType.False => reader.GetBoolean(),
            JsonTokenType.StartArray => JsonSerializer.Deserialize<List<object>>(ref reader, options),
            _ => JsonSerializer.Deserialize<Dictionary<string, object>>(ref reader, options)
         };

      /// <summary>
      /// Serializing by value.GetType() instead of object keeps the members of anonymous types and
      /// models.
      /// </summary>
      public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options) =>
         JsonSerializer.Serialize(writer, value, value.GetType(), options);
   }
}

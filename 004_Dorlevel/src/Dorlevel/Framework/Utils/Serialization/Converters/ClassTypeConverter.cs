/*
 * Converts System.Type values to and from JSON strings of the form "FullName, AssemblyName", and
 * drops version details on read so that Type.GetType can resolve the name.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Dorlevel.Framework.Utils.Serialization.Converters
{
	[ComVisible(false)]
	public class ClassTypeConverter : JsonConverter
	{

		public override bool CanConvert(Type objectType)
		{
			return objectType.ToString() == "System.RuntimeType" || objectType.ToString() == "System.Type";
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			object result = null;
			if (reader.TokenType != JsonToken.Null)
			{
				var typeString = (string)reader.Value;
				var typeParts = typeString.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
				if (typeParts.Length > 2)
				{
					typeString = $"{typeParts[0]}, {typeParts[1]}";
				}
				result = Type.GetType(typeString);
			}

			return result;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (!(value is Type))
			{
				writer.WriteValue(JsonToken.Null);
				return;
			}

			var t = (Type)value;

			// Writes the same two-part form that ReadJson keeps, using the assembly's simple name
			// without version.
			writer.WriteValue($"{t.FullName}, {new AssemblyName(t.Assembly.FullName).Name}");
		}
	}
}

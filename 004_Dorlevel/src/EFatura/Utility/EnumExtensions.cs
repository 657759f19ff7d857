/*
 * Maps enum members to and from the names in their XmlEnum attributes, and falls back to the
 * member's own name when a member has none.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace EFatura.Utility
{

	[ComVisible(false)]
	public static class EnumExtensions
	{
		/// <summary>
		/// Finds the member's field by its ToString name and returns the first XmlEnum Name, or
		/// else that member name.
		/// </summary>
		public static string GetXmlEnumDescription(this Enum value)
		{
			XmlEnumAttribute[] descriptionAttributes = (XmlEnumAttribute[])value.GetType().
			   GetField(value.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false);
			if (descriptionAttributes.Length > 0)
			{
				return descriptionAttributes[0].Name;
			}
			return value.ToString();
		}

		public static string GetEnumDescription(Enum value)
		{
			XmlEnumAttribute[] descriptionAttributes = (XmlEnumAttribute[])value.GetType().
			   GetField(value.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false);
			if (descriptionAttributes != null && descriptionAttributes.Length > 0)
			{
				return descriptionAttributes[0].Name;
			}
			return value.ToString();
		}

		/// <summary>
		/// Compares case-insensitively against XmlEnum names only, so members without the attribute
		/// never match. A match is returned as a byte, and Convert.ToByte throws OverflowException
		/// for underlying values outside 0 to 255.
		/// </summary>
		public static byte GetXmlEnumValueFromString(string enumStringValue, Type enumType)
		{
			foreach (var value in Enum.GetValues(enumType))
			{
				XmlEnumAttribute[] descriptionAttributes = (XmlEnumAttribute[])value.GetType().
				   GetField(value.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false);
				if (descriptionAttributes.Length > 0)
				{
					if (descriptionAttributes[0].Name.Equals(enumStringValue, StringComparison.InvariantCultureIgnoreCase))
						return Convert.ToByte(value);
				}
			}
			// 255 is returned when no XmlEnum name matches.
			return byte.MaxValue;
		}

		public static T GetXmlEnumFromString<T>(this string enumStringValue)
		{
			var values = Enum.GetValues(typeof(T));
			foreach (var value in values)
			{
				XmlEnumAttribute[] descriptionAttributes = (XmlEnumAttribute[])value.GetType().
				   GetField(value.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false);
				if (descriptionAttributes.Length > 0)
				{
					if (descriptionAttributes[0].Name.Equals(enumStringValue, StringComparison.InvariantCultureIgnoreCase))
						return (T)value;
				}
				else
				{
					// Members without XmlEnum are compared by their own name.
					if (value.ToString().Equals(enumStringValue, StringComparison.InvariantCultureIgnoreCase))
						return (T)value;
				}
			}
			try
			{
				// Enum.Parse accepts names, comma-separated lists and numeric strings, ignoring
				// case; "3", for example, yields the value 3 even if no member has it. Anything
				// else falls back to the first value of Enum.GetValues, which orders members by
				// underlying value.
				return (T)Enum.Parse(typeof(T), enumStringValue, true);
			}
			catch (Exception) { return (T)values.GetValue(0); }
		}
	}
}

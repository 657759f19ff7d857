/*
 * Reflection-based copying of matching properties between objects, icon-to-Base64 conversion, and
 * Assigned/NotAssigned checks for strings, dates, doubles and boxed values. The mapping and image
 * helpers catch their own exceptions and return the target, an empty string or null instead of
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace AlvoDex.LogoApp.Common
{
    public static class Common
    {
        /// <summary>
        /// Copies every property found on both sides with the same name and type, after unwrapping
        /// Nullable, such as int? Age to int Age; an int and a long with the same name do not
        /// match. Source properties come from the static TSource and target properties from the
        /// runtime target type.
        /// </summary>
        public static TTarget MapTo<TSource, TTarget>(this TSource aSource, TTarget aTarget)
        {
            try
            {
                IEnumerable<(string Name, Type Type)> TgetterTypes = from aProp
                        in typeof(TSource).GetProperties
                        (System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.Public
                        | System.Reflection.BindingFlags.NonPublic).Cast<System.Reflection.PropertyInfo>().Where(aProp => aProp.CanRead) // take instance properties that have a getter...
                                                                   select (aProp.Name, Nullable.GetUnderlyingType(aProp.PropertyType) ?? aProp.PropertyType); // ...and turn each one into a (name, type) pair

                IEnumerable<(string Name, Type Type)> TsetterTypes = from aProp
                                    in aTarget.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Cast<System.Reflection.PropertyInfo>().Where(aProp => aProp.CanWrite) // take instance properties that have a setter...
                                                                     select (aProp.Name, Nullable.GetUnderlyingType(aProp.PropertyType) ?? aProp.PropertyType); // ...and turn each one into a (name, type) pair

                // The intersection compares (name, type) pairs, so a pair listed more than once is
                // copied only once.
                List<(string Name, Type Type)> TMatchedList = TgetterTypes.ToList().Intersect(TsetterTypes.ToList()).ToList();

                foreach ((string Name, Type Type) aName in TMatchedList)
                {
                    object TSourceValue = aSource.GetType().GetProperty(aName.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(aSource, null);
                    System.Reflection.PropertyInfo TTargetPropInfo = aTarget.GetType().GetProperty(aName.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    // A null source value set into a non-nullable target property throws, and the
                    // catch then stops the loop, leaving the target only partly filled.
                    TTargetPropInfo.SetValue(aTarget, TSourceValue, null);
                }
            }
            catch (Exception)
            {

            }
            return aTarget;
        }

        /// <summary>
        /// Returns default only when constructing TTarget throws, since MapTo catches its own
        /// errors.
        /// </summary>
        public static TTarget CreateMapped<TSource, TTarget>(this TSource aSource) where TTarget : new()
        {
            try
            {
                TTarget target = new TTarget();
                return aSource.MapTo(target);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// When the icon cannot be saved, IconToBytes returns null, the Base64 call throws on null,
        /// and the result is "".
        /// </summary>
        public static string LoadImage(Icon icon)
        {
            var imageBytes = IconToBytes(icon);
            return ImageToBase64(imageBytes);
        }

        public static string ImageToBase64(byte[] imageBytes)
        {
            var retVal = string.Empty;
            try
            {
                retVal = Convert.ToBase64String(imageBytes);
            }
            catch (Exception)
            {

            }

            return retVal;
        }

        public static byte[] IconToBytes(Icon icon)
        {
            byte[] bytes = null;
            try
            {
                using (var ms = new MemoryStream())
                {
                    icon.Save(ms);
                    bytes = ms.ToArray();
                }
            }
            catch (Exception)
            {

            }

            return bytes;
        }

        public static bool Assigned(this string source) => !string.IsNullOrEmpty(source);
        /// <summary>
        /// DateTime.MinValue counts as not assigned.
        /// </summary>
        public static bool Assigned(this DateTime source) => source > DateTime.MinValue;

        /// <summary>
        /// Only NaN counts as unassigned for a double; 0 counts as assigned.
        /// </summary>
        public static bool Assigned(this double source) => !Double.IsNaN(source);

        /// <summary>
        /// Boxed dates, strings and doubles go to their typed checks; any other value counts as
        /// assigned when it is neither null nor DBNull.
        /// </summary>
        public static bool Assigned(this object source)
        {
            if (source is DateTime) return Convert.ToDateTime(source).Assigned();
            if (source is string) return Convert.ToString(source).Assigned(); ;
            if (source is double) return Convert.ToDouble(source).Assigned();

            return source != null & source != DBNull.Value;
        }


        public static bool NotAssigned(this object source) => !source.Assigned();

        public static bool NotAssigned(this string source) => !source.Assigned();

        public static bool NotAssigned(this DateTime source) => !source.Assigned();

        public static bool NotAssigned(this double source) => !source.Assigned();
    }
}

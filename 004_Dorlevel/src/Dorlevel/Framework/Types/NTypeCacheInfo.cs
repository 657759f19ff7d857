/*
 * Resolves a type name, plus optional generic argument names, into a closed Type and serves as a
 * cache key for it. The constructor does all the work once: it stores the names, joins the inner
 * names into one string and builds the Type, so every later read is of fixed values. Equality and
 * hashing use only the names with spaces removed, never the resolved Type, so the key can be
 * compared without resolving it again.
 */
namespace Dorlevel.Framework.Types
{
    using Dorlevel.Framework.Utils.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public sealed class NTypeCacheInfo : IEquatable<NTypeCacheInfo>
    {
        private string[] innerTypes;
        private string baseType;
        private string mergedInnerTypes;
        private Type resultingType;

        public NTypeCacheInfo(string outerType, string[] innerTypes)
        {
            this.BaseType = outerType;
            this.InnerTypes = innerTypes;

            // Computed before BuildType so that both the stored merged string and the built type
            // reflect the same inner names.
            this.MergedInnerTypes = MergeInnerTypes(innerTypes);
            this.ResultingType = this.BuildType();
        }

        private bool IsGeneric()
        {
            return !this.InnerTypes.IsEmpty();
        }

        /// <summary>
        /// Resolves the outer name and, when generic arguments are given, closes it over them; for
        /// "System.Collections.Generic.List`1" with ["System.Int32"] the result is List&lt;int&gt;.
        /// </summary>
        private Type BuildType()
        {
            Type baseType = Type.GetType(this.BaseType);

            if (this.IsGeneric())
            {
                var generics = new List<Type>();

                foreach (var typeString in this.InnerTypes)
                {
                    Type genericType = Type.GetType(typeString);

                    // Each inner name is checked on its own so the exception names the exact
                    // argument that could not be resolved.
                    if (genericType.NotAssigned())
                    {
                        throw new Exception(string.Format("'{0}' isimli tip bilgisi bulunamadı", typeString));
                    }

                    generics.Add(genericType);
                }

                // The arguments are passed in the order given, so the inner names must follow the
                // order of the outer type's type parameters.
                return baseType.MakeGenericType(generics.ToArray());
            }
            else
            {
                return baseType;
            }
        }

        public static string MergeInnerTypes(string[] innerTypes)
        {
            // With no assigned array the result is an empty string, which keeps GetFullType free
            // of a null part.
            return innerTypes.Assigned() ? string.Join(",", innerTypes) : "";
        }

        /// <summary>
        /// Spaces are stripped so "List`1" with ["System.Int32, mscorlib"] and
        /// ["System.Int32,mscorlib"] give the same key; a non-generic "System.String" yields
        /// "System.String," with a trailing comma.
        /// </summary>
        private string GetFullType()
        {
            return this.BaseType.Replace(" ", "") + "," + this.MergedInnerTypes.Replace(" ", "");
        }

        public override int GetHashCode()
        {
            return this.GetFullType().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.GetFullType().Equals(((NTypeCacheInfo)obj).GetFullType());
        }

        bool IEquatable<NTypeCacheInfo>.Equals(NTypeCacheInfo other)
        {
            return this.GetFullType().Equals(other.GetFullType());
        }

        public string[] InnerTypes { get => innerTypes; private set => innerTypes = value; }
        public string BaseType { get => baseType; private set => baseType = value; }
        public string MergedInnerTypes { get => mergedInnerTypes; private set => mergedInnerTypes = value; }
        public Type ResultingType { get => resultingType; private set => resultingType = value; }
    }
}

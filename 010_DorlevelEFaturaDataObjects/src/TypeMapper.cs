/*
 * Maps .NET types to ADO.NET DbType values through a fixed dictionary that the static constructor
 * builds once, so a parameter's DbType can be picked from a property's type.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Dorlevel.EFatura.DataObjects
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TypeMapper
    {
        /// <summary>
        /// Each nullable type maps to the same DbType as its underlying type, so int and int? both
        /// give Int32, and char and char? both give StringFixedLength.
        /// </summary>
        static readonly Dictionary<Type, DbType> TypeMap;

        /// <summary>
        /// Runs once, before the first GetDbType call; the dictionary is written only here, so
        /// later calls only read it.
        /// </summary>
        static TypeMapper()
        {

            TypeMap = new Dictionary<Type, DbType>();

            TypeMap[typeof(byte)] = DbType.Byte;
            TypeMap[typeof(sbyte)] = DbType.SByte;
            TypeMap[typeof(short)] = DbType.Int16;
            TypeMap[typeof(ushort)] = DbType.UInt16;
            TypeMap[typeof(int)] = DbType.Int32;
            TypeMap[typeof(uint)] = DbType.UInt32;
            TypeMap[typeof(Int64)] = DbType.Int64;
            TypeMap[typeof(UInt64)] = DbType.UInt64;
            TypeMap[typeof(Single)] = DbType.Single;
            TypeMap[typeof(Double)] = DbType.Double;
            TypeMap[typeof(Decimal)] = DbType.Decimal;
            TypeMap[typeof(Boolean)] = DbType.Boolean;
            TypeMap[typeof(string)] = DbType.String;
            TypeMap[typeof(char)] = DbType.StringFixedLength;
            TypeMap[typeof(Guid)] = DbType.Guid;
            TypeMap[typeof(DateTime)] = DbType.DateTime;
            TypeMap[typeof(DateTimeOffset)] = DbType.DateTimeOffset;
            TypeMap[typeof(byte[])] = DbType.Binary;
            TypeMap[typeof(byte?)] = DbType.Byte;
            TypeMap[typeof(sbyte?)] = DbType.SByte;
            TypeMap[typeof(short?)] = DbType.Int16;
            TypeMap[typeof(ushort?)] = DbType.UInt16;
            TypeMap[typeof(int?)] = DbType.Int32;
            TypeMap[typeof(uint?)] = DbType.UInt32;
            TypeMap[typeof(Int64?)] = DbType.Int64;
            TypeMap[typeof(UInt64?)] = DbType.UInt64;
            TypeMap[typeof(Single?)] = DbType.Single;
            TypeMap[typeof(Double?)] = DbType.Double;
            TypeMap[typeof(Decimal?)] = DbType.Decimal;
            TypeMap[typeof(Boolean?)] = DbType.Boolean;
            TypeMap[typeof(char?)] = DbType.StringFixedLength;
            TypeMap[typeof(Guid?)] = DbType.Guid;
            TypeMap[typeof(DateTime?)] = DbType.DateTime;
            TypeMap[typeof(DateTimeOffset?)] = DbType.DateTimeOffset;

        }

        /// <summary>
        /// Exact-type lookup with no fallback: a type missing from the table, such as an enum,
        /// TimeSpan or object, makes the indexer throw KeyNotFoundException. Enums are not mapped
        /// to their underlying integer type.
        /// </summary>
        public static DbType GetDbType(Type propertyType)
        {
            return TypeMap[propertyType];
        }
    }
}

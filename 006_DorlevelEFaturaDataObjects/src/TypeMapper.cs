/*
 * Maps CLR property types to ADO.NET DbType values through one dictionary filled once in the
 * static constructor and read by GetDbType.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Dorlevel.EFatura.DataObjects
{
    public class TypeMapper
    {
        /// <summary>
        /// Keyed by exact Type, so a nullable type and its underlying type are separate keys that
        /// need separate entries.
        /// </summary>
        private static readonly Dictionary<Type, DbType> TypeMap;

        /// <summary>
        /// Runs once before TypeMapper is first used, so the map is complete before any GetDbType
        /// call.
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
            TypeMap[typeof(long)] = DbType.Int64;
            TypeMap[typeof(ulong)] = DbType.UInt64;
            TypeMap[typeof(float)] = DbType.Single;
            TypeMap[typeof(double)] = DbType.Double;
            TypeMap[typeof(decimal)] = DbType.Decimal;
            TypeMap[typeof(bool)] = DbType.Boolean;
            TypeMap[typeof(string)] = DbType.String;
            // char and char? both map to StringFixedLength rather than to a numeric DbType.
            TypeMap[typeof(char)] = DbType.StringFixedLength;
            TypeMap[typeof(Guid)] = DbType.Guid;
            TypeMap[typeof(DateTime)] = DbType.DateTime;
            TypeMap[typeof(DateTimeOffset)] = DbType.DateTimeOffset;
            TypeMap[typeof(byte[])] = DbType.Binary;
            // Nullable entries repeat the DbType of their underlying type, e.g. typeof(int?) and
            // typeof(int) both give Int32.
            TypeMap[typeof(byte?)] = DbType.Byte;
            TypeMap[typeof(sbyte?)] = DbType.SByte;
            TypeMap[typeof(short?)] = DbType.Int16;
            TypeMap[typeof(ushort?)] = DbType.UInt16;
            TypeMap[typeof(int?)] = DbType.Int32;
            TypeMap[typeof(uint?)] = DbType.UInt32;
            TypeMap[typeof(long?)] = DbType.Int64;
            TypeMap[typeof(ulong?)] = DbType.UInt64;
            TypeMap[typeof(float?)] = DbType.Single;
            TypeMap[typeof(double?)] = DbType.Double;
            TypeMap[typeof(decimal?)] = DbType.Decimal;
            TypeMap[typeof(bool?)] = DbType.Boolean;
            TypeMap[typeof(char?)] = DbType.StringFixedLength;
            TypeMap[typeof(Guid?)] = DbType.Guid;
            TypeMap[typeof(DateTime?)] = DbType.DateTime;
            TypeMap[typeof(DateTimeOffset?)] = DbType.DateTimeOffset;
        }

        /// <summary>
        /// Plain indexer lookup: a type with no entry, such as object or an enum type, throws
        /// KeyNotFoundException, and a null argument throws ArgumentNullException.
        /// </summary>
        public static DbType GetDbType(Type propertyType)
        {
            return TypeMap[propertyType];
        }
    }
}

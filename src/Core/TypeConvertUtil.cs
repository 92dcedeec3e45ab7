/*
 * Maps a CLR type to a DbType: string, DateTime, nullable DateTime and decimal are recognised.
 */
using System;
using System.Data;

namespace GarriFen.Core
{
    public class TypeConvertUtil
    {
        public static DbType ConverTypeToDbType(System.Type type)
        {
            // The test is exact type equality, so int, nullable decimal or any other type falls
            // through to the String fallback.
            if (type == typeof(System.String))
                return DbType.String;
            else if (type == typeof(System.DateTime))
                return DbType.DateTime;
            else if (type == typeof(System.Nullable<System.DateTime>))
                return DbType.DateTime;
            else if (type == typeof(System.Decimal))
                return DbType.Decimal;
            else 
                return DbType.String;
        }
    }
}

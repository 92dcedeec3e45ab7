/*
 * A bare DbParameter in which every abstract member is an auto-property that simply stores what
 * the caller assigns. Nothing converts, validates or links the values.
 */
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarriFen.Comm
{
    public class CustomDbParamter : DbParameter
    {
        public override DbType DbType
        {
            get;
            set;
        }

        public override ParameterDirection Direction
        {
            get;
            set;
        }

        public override bool IsNullable
        {
            get;
            set;
        }

        public override string ParameterName
        {
            get;
            set;
        }

        /// <summary>
        /// Intentionally empty, so DbType is not inferred or restored here and keeps whatever value
        /// was last assigned.
        /// </summary>
        public override void ResetDbType()
        {
        }

        public override int Size
        {
            get;
            set;
        }

        public override string SourceColumn
        {
            get;
            set;
        }

        public override bool SourceColumnNullMapping
        {
            get;
            set;
        }

        public override DataRowVersion SourceVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as given, without any check against DbType, Size or IsNullable.
        /// </summary>
        public override object Value
        {
            get;
            set;

        }
    }

}

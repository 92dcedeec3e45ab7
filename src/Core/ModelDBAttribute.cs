/*
 * Marks model properties with the database operations they take part in and with the column and
 * parameter names to use for each operation. The SQL builders in ModelObjectBase find these
 * attributes through TypeDescriptor. They call needInsert, needEdit and needDelete to decide
 * whether a property belongs in the statement being built. An empty name setting means the
 * property's own name is used.
 */
using System;

namespace GarriFen.Core
{
    public class ModelDBAttribute : Attribute
    {
        /// <summary>
        /// Operation flags that need() tests bit by bit; a new attribute starts at InsertEdit.
        /// </summary>
        private ModelDBOprationType _mdbType = ModelDBOprationType.InsertEdit;
        

        private string _updParamName = string.Empty;
        private string _updFieldName = string.Empty;
        private string _insParamName = string.Empty;
        private string _insFieldName = string.Empty;
        private string _delParamName = string.Empty;
        private string _delFieldName = string.Empty;

        /// <summary>
        /// When true, the update builders put the property into the WHERE clause instead of SET.
        /// </summary>
        private bool _isPrimary = false;
        

        public ModelDBOprationType MDBType
        {
            get
            {
                return _mdbType;
            }

            set
            {
                _mdbType = value;
            }
        }
        public bool IsPrimary
        {
            get
            {
                return _isPrimary;
            }

            set
            {
                _isPrimary = value;
            }
        }

        public string UpdFieldName
        {
            get
            {
                return _updFieldName;
            }

            set
            {
                _updFieldName = value;
            }
        }
        public string UpdParamName
        {
            get
            {
                return _updParamName;
            }

            set
            {
                _updParamName = value;
            }
        }

        public string InsParamName
        {
            get
            {
                return _insParamName;
            }

            set
            {
                _insParamName = value;
            }
        }

        public string InsFieldName
        {
            get
            {
                return _insFieldName;
            }

            set
            {
                _insFieldName = value;
            }
        }

        public string DelParamName
        {
            get
            {
                return _delParamName;
            }

            set
            {
                _delParamName = value;
            }
        }

        public string DelFieldName
        {
            get
            {
                return _delFieldName;
            }

            set
            {
                _delFieldName = value;
            }
        }

        public bool needInsert()
        {
            return need(ModelDBOprationType.Insert);
        }

        public bool needEdit()
        {
            return need(ModelDBOprationType.Edit);
        }

        public bool needDelete()
        {
            return need(ModelDBOprationType.Delete);
        }

        /// <summary>
        /// True only when every bit of mot is also set in MDBType, so a combined request needs all
        /// of its bits; with MDBType 0, any non-zero request returns false.
        /// </summary>
        bool need(ModelDBOprationType mot)
        {
            if (mot == (mot & MDBType)) return true;
            else return false;
        }
    }
}

/*
 * Builds parameterized insert, update, delete and soft-delete SQL text for model objects from the
 * ModelDBAttribute on each property found through TypeDescriptor. In ModelObjectBase it also uses
 * a list of extension fields added at run time. AddExtendDate gives each extension field its own
 * attribute, built from GetPKey and the SaveDic flags, so both must be set before fields are
 * added; the Gen methods then read the list. Column and parameter names come from the attribute or
 * fall back to the property or field name. Copy moves property values, extension fields and save
 * flags to another instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.ComponentModel;
using GarriFen.Comm;
using System.Runtime.Serialization;
using GarriFen.Logging;

namespace GarriFen.Core
{
    /// <summary>
    /// Base model with a table name, child lists, an operation type and SQL builders that look only
    /// at properties carrying a ModelDBAttribute.
    /// </summary>
    [DataContract]
    public class ModelObjectBase_Base : IModelObject
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName
        {
            get;
            set;
        }
        /// <summary>
        /// 字表清单对象，来描述本实体类是否有字表列表
        /// 根据表定义，一个实体类可以多个字表清单
        /// </summary>
        protected List<List<ModelObjectBase>> _bodyList = new List<List<ModelObjectBase>>();

        /// <summary>
        /// 字表清单对象，来描述本实体类是否有字表列表
        /// 根据表定义，一个实体类可以多个字表清单
        /// </summary>
        public List<List<ModelObjectBase>> BodyList
        {
            get { return _bodyList; }
            set { _bodyList = value; }
        }

       

        protected DbOperationType _dbOperationType;

        public DbOperationType DbOperationType
        {
            get
            {
                return _dbOperationType;
            }

            set
            {
                _dbOperationType = value;
            }
        }


        /// <summary>
        /// Default returns an empty string; subclasses override it to supply their own SQL.
        /// </summary>
        public virtual string getSQL()
        {
            return "";
        }

        /// <summary>
        /// Builds an INSERT with one column and one parameter for each attributed property whose
        /// flags include the insert bit, in the order TypeDescriptor returns the properties.
        /// </summary>
        public virtual string GenInsertSql()
        {
            StringBuilder FieldName = new StringBuilder();
            StringBuilder ParaName = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            // TypeDescriptor works on the runtime type, so properties declared in subclasses are
            // included; members such as TableName carry no ModelDBAttribute and are skipped.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;

                        if (attribute.needInsert())
                        {
                            // The comma goes before every entry after the first, in both builders
                            // at once, so the column list and the value list keep the same length
                            // and order.
                            if (FieldName.Length != 0)
                            {
                                FieldName.Append(",");
                                ParaName.Append(",");
                            }
                            // An empty InsFieldName or InsParamName falls back to the property
                            // name, e.g. property Name gives [Name] and @Name.
                            FieldName_Tmp = attribute.InsFieldName == string.Empty ? prop.Name : attribute.InsFieldName;
                            ParamName_Tmp = attribute.InsParamName == string.Empty ? prop.Name : attribute.InsParamName;
                            FieldName.Append("[" + FieldName_Tmp + "]");
                            ParaName.Append("@" + ParamName_Tmp);
                        }
                    }
                }

            }

            // With TableName T and one property Name, the result is "Insert Into T ([Name] )
            // Values (@Name ) ".
            SQL.Append("Insert Into " + TableName);
            SQL.Append(" (");
            SQL.Append(FieldName.ToString());
            SQL.Append(" ) ");
            SQL.Append(" Values");
            SQL.Append(" (");
            SQL.Append(ParaName.ToString());
            SQL.Append(" ) ");


            return SQL.ToString();
        }

        /// <summary>
        /// Builds an UPDATE from attributed properties with the edit bit: non-key properties go to
        /// SET, key properties go to WHERE joined by " and ".
        /// </summary>
        public virtual string GenUpdateSql()
        {
            StringBuilder FieldText = new StringBuilder();
            StringBuilder WhereText = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;
                        if (attribute.needEdit())
                        {

                            FieldName_Tmp = attribute.UpdFieldName == string.Empty ? prop.Name : attribute.UpdFieldName;
                            ParamName_Tmp = attribute.UpdParamName == string.Empty ? prop.Name : attribute.UpdParamName;

                            // A key property without the edit bit is left out of both clauses,
                            // because this whole block runs only when needEdit() is true.
                            if (!attribute.IsPrimary)
                            {
                                if (FieldText.Length != 0)
                                {
                                    FieldText.Append(",");
                                }
                                FieldText.Append("[" + FieldName_Tmp + "]=@" + ParamName_Tmp);
                            }

                            if (attribute.IsPrimary)
                            {
                                if (WhereText.Length != 0)
                                {
                                    WhereText.Append(" and ");
                                }
                                WhereText.Append("[" + FieldName_Tmp + "]=@" + ParamName_Tmp);
                            }
                        }

                    }
                }

            }
            // Example: key ID and non-key Name on table T give "update T set [Name]=@Name where
            // [ID]=@ID".
            SQL.Append("update " + TableName);
            SQL.Append(" set ");
            SQL.Append(FieldText.ToString());
            SQL.Append(" where ");
            SQL.Append(WhereText.ToString());

            return SQL.ToString();
        }

        /// <summary>
        /// Builds a DELETE whose WHERE lists every attributed property with the delete bit, joined
        /// by " and ".
        /// </summary>
        public virtual string GenDeleteSql()
        {
            StringBuilder WhereText = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;
                        if (attribute.needDelete())
                        {
                            FieldName_Tmp = attribute.DelFieldName == string.Empty ? prop.Name : attribute.DelFieldName;
                            ParamName_Tmp = attribute.DelParamName == string.Empty ? prop.Name : attribute.DelParamName;

                            if (WhereText.Length != 0)
                            {
                                WhereText.Append(" and ");
                            }
                            // Delete conditions use the bare column name without square brackets,
                            // unlike insert and update.
                            WhereText.Append(FieldName_Tmp + "=@" + ParamName_Tmp);
                        }

                    }
                }

            }

            // Throws NotSupportedException when no property has the delete bit, so a DELETE
            // without conditions is never returned.
            if (WhereText.ToString() == string.Empty)
            {
                throw new NotSupportedException("请增加Model的属性已组成条件");
            }
            SQL.Append(" delete from " + TableName);
            SQL.Append(" where ");
            SQL.Append(WhereText.ToString());

            return SQL.ToString();
        }

        /// <summary>
        /// Builds a soft delete: the same WHERE as GenDeleteSql, but the row is flagged through
        /// ISDELETE, DELETETIME and DELETEUSER instead of removed.
        /// </summary>
        public virtual string GenDeleteSql(string USERID)
        {
            StringBuilder WhereText = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;
                        if (attribute.needDelete())
                        {
                            FieldName_Tmp = attribute.DelFieldName == string.Empty ? prop.Name : attribute.DelFieldName;
                            ParamName_Tmp = attribute.DelParamName == string.Empty ? prop.Name : attribute.DelParamName;

                            if (WhereText.Length != 0)
                            {
                                WhereText.Append(" and ");
                            }
                            WhereText.Append(FieldName_Tmp + "=@" + ParamName_Tmp);
                        }

                    }
                }

            }

            if (WhereText.ToString() == string.Empty)
            {
                throw new NotSupportedException("请增加Model的属性已组成条件");
            }
            // USERID is inlined as a literal with each single quote doubled, e.g. ab'c becomes
            // ab''c; null becomes an empty string, and DELETETIME comes from the server's
            // getdate().
            SQL.Append(" update " + TableName + " set ISDELETE=1,DELETETIME=getdate(),DELETEUSER='" + (USERID ?? string.Empty).Replace("'", "''") + "'");
            SQL.Append(" where ");
            SQL.Append(WhereText.ToString());

            return SQL.ToString();
        }
    }

    /// <summary>
    /// One field added at run time: its name, its value as text, and an attribute deciding which
    /// statements it joins.
    /// </summary>
    public class ExtendData
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 字段值
        /// </summary>
        public string Value
        {
            get;
            set;
        }
        public ModelDBAttribute MDB
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the three arguments as given; the attribute reference is kept, not cloned.
        /// </summary>
        public ExtendData(string Name, string Value, ModelDBAttribute ma)
        {
            this.Name = Name;
            this.Value = Value;
            this.MDB = ma;
           
        }
    }


    /// <summary>
    /// Adds extension fields and per-field save flags to the base model and overrides every SQL
    /// builder to include extension fields after the attributed properties.
    /// </summary>
    public class ModelObjectBase : ModelObjectBase_Base
    {   
        /// <summary>
        /// Extension fields in the order added, which is also the order they appear in generated
        /// SQL.
        /// </summary>
        protected List<ExtendData> _ExtendList = new List<ExtendData>();
        /// <summary>
        /// Save flags keyed by field name; only the value "1" counts as saveable.
        /// </summary>
        protected Dictionary<string, string> _SaveDic = new Dictionary<string, string>();  

        /// <summary>
        /// 扩展字段清单对象，来描述通过字段清单定义的扩展字段
        /// </summary>
        public List<ExtendData> ExtendDataList
        {
            get { return _ExtendList; }
            set { _ExtendList = value; }
        }
        /// <summary>
        /// 判断该对象是否有扩展字段
        /// </summary>
        public bool Extended()
        {
            // True when at least one extension field has been added.
            if (_ExtendList.Count > 0)
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// 保存字典，说明当前列是否可进行保存操作，取值为1或者0。
        /// </summary>
        /// <example>
        /// Name表示字段名；
        /// Value表示当前列：0=不可保存；1=可进行保存。
        /// </example>
        public Dictionary<string, string> SaveDic
        {
            get { return _SaveDic; }
            set { _SaveDic = value; }
        }
        /// <summary>
        /// 判断当前列是否可进行保存操作
        /// </summary>
        /// <param name="Name">字段名</param>
        /// <example>
        /// Name表示字段名；
        /// Value表示当前列：0=不可保存；1=可进行保存。
        /// </example>
        public bool CanSave(string Name)
        {
            // A missing key or any value other than "1" returns false.
            if (SaveDic.ContainsKey(Name))
            {
                if (SaveDic[Name] == "1") return true;
            }
            return false;
        }
        /// <summary>
        /// 当前列不进行保存操作
        /// </summary>
        /// <param name="Name">字段名</param>
        /// <example>
        /// Name表示字段名；
        /// Value表示当前列：0=不可保存；1=可进行保存。
        /// </example>
        public void NoSave(string Name)
        {
            // Only changes an existing entry; an unknown name is not added, so CanSave keeps
            // returning false for it.
            if (SaveDic.ContainsKey(Name))
            {
                SaveDic[Name] = "0";
            }
        }
        /// <summary>
        /// 当前列可进行保存操作
        /// </summary>
        /// <param name="Name">字段名</param>
        /// <example>
        /// Name表示字段名；
        /// Value表示当前列：0=不可保存；1=可进行保存。
        /// </example>
        public void LetSave(string Name)
        {
            // Like NoSave, this has no effect on names missing from SaveDic.
            if (SaveDic.ContainsKey(Name))
            {
                SaveDic[Name] = "1";
            }
        }


        public void TimeNext()
        {
 
            
        }

        /// <summary>
        /// 扩展数据字典类型，便于读写
        /// </summary>
        public Dictionary<string, string> ExtendDic
        {
            get
            {
                // A new dictionary is built on every read, so changes to it never reach
                // ExtendDataList; a repeated field name makes Add throw ArgumentException.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                if (Extended())
                {
                    foreach (ExtendData ed in ExtendDataList)
                    {
                        dic.Add(ed.Name, ed.Value);
                    }
                }
                return dic;
            }
        }
        /// <summary>
        /// 判断是否存在某一个名称的扩展字段
        /// </summary>
        /// <param name="name">通过字段名获取是否存在扩展属性</param>
        public bool Have(string name)
        {
            // Exact, case-sensitive comparison on Name; the first match is enough.
            if (ExtendDataList.Find(x => x.Name == name) == null)
            {
                return false;
            }
            else { return true; }
        }


        /// <summary>
        /// 和表中的主键类型和主键值
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<string, ModelDBOprationType> GetPKey()
        {
            // Default key names ID and GID with their flag sets; a new dictionary is made on each
            // call, and subclasses override it to declare other keys.
            Dictionary<string, ModelDBOprationType> mkeys = new Dictionary<string, ModelDBOprationType>()
                 {
                     { "ID",ModelDBOprationType.EditDelete },
                     { "GID",ModelDBOprationType.All }
                 };
            return mkeys;
        }


        /// <summary>
        /// Adds a field with a caller-supplied attribute.
        /// </summary>
        private void AddExtendDate(string Name, string Value,ModelDBAttribute ma )
        {
            ExtendData ed = new ExtendData(Name, Value, ma);
            ExtendDataList.Add(ed);
        }
        /// <summary>
        /// 新增扩展字段，根据主键定义和保存字典设置其数据库操作类型
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Value"></param>
        public void AddExtendDate(string Name, string Value)
        {
            // The attribute for a field is fixed when the field is added, so later calls to
            // LetSave or NoSave do not change fields already in the list.
            ModelDBAttribute ma = new ModelDBAttribute();
            ma.IsPrimary = false;
            var dic = GetPKey();
            if (dic.ContainsKey(Name))
            {//有主键
                
                // A key whose flags have none of the insert, edit and delete bits is dropped and
                // not added at all.
                if ((dic[Name] & ModelDBOprationType.All) > 0)
                {
                    // A key field is added as primary with the key's own flags, so it always joins
                    // the update WHERE clause; whether it joins insert or delete follows its bits.
                    AddExtendDate(Name, Value, true, dic[Name]);  
                }

            }
            else
            {//没有主键
                // A non-key field gets InsertEdit only when SaveDic already holds "1" for its
                // name, so SaveDic must be filled before the field is added.
                if (this.CanSave(Name))
                {
                    ma.MDBType = ModelDBOprationType.InsertEdit;
                }
                else
                {
                    // Zero flags keep the field in the list and in ExtendDic, but need() returns
                    // false for every non-zero operation.
                    ma.MDBType = 0;
                }               
                var ed = new ExtendData(Name, Value, ma);
                ExtendDataList.Add(ed);
            }
        }

        /// <summary>
        /// Adds a field with zero flags and no key check, regardless of SaveDic.
        /// </summary>
        public void AddExtendDate_Show(string Name, string Value)
        {
            ModelDBAttribute ma = new ModelDBAttribute();
            ma.IsPrimary = false;
            ma.MDBType = 0;
            var ed = new ExtendData(Name, Value, ma);
            ExtendDataList.Add(ed);
           
        }
        /// <summary>
        /// Adds a field with an explicit key setting and flags; used for the key branch of the
        /// public AddExtendDate.
        /// </summary>
        private void AddExtendDate(string Name, string Value,bool IsPrimary,ModelDBOprationType mot)
        {
            ModelDBAttribute ma = new ModelDBAttribute();
            ma.IsPrimary = IsPrimary;
            ma.MDBType = mot;
            ExtendData ed = new ExtendData(Name, Value, ma);
            ExtendDataList.Add(ed);
        }

        /// <summary>
        /// Same as the base insert builder, then appends each extension field with the insert bit,
        /// using its Name for both the column and the parameter.
        /// </summary>
        public override string GenInsertSql()
        {
            StringBuilder FieldName = new StringBuilder();
            StringBuilder ParaName = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;

                        if (attribute.needInsert())
                        {
                            if (FieldName.Length != 0)
                            {
                                FieldName.Append(",");
                                ParaName.Append(",");
                            }
                            FieldName_Tmp = attribute.InsFieldName == string.Empty ? prop.Name : attribute.InsFieldName;
                            ParamName_Tmp = attribute.InsParamName == string.Empty ? prop.Name : attribute.InsParamName;
                            FieldName.Append("[" + FieldName_Tmp + "]");
                            ParaName.Append("@" + ParamName_Tmp);
                        }
                    }
                }

            }
            // Extension entries reuse the same comma rule, so they join the property lists without
            // a leading comma when no property matched.
            if (Extended())
            {
                foreach (ExtendData ed in ExtendDataList)
                {
                    if (ed.MDB.needInsert())
                    {
                        if (FieldName.Length != 0)
                        {
                            FieldName.Append(",");
                            ParaName.Append(",");
                        }
                        FieldName.Append("[" + ed.Name + "]");
                        ParaName.Append("@" + ed.Name);
                    }
                }
            }

            SQL.Append("Insert Into " + TableName);
            SQL.Append(" (");
            SQL.Append(FieldName.ToString());
            SQL.Append(" ) ");
            SQL.Append(" Values");
            SQL.Append(" (");
            SQL.Append(ParaName.ToString());
            SQL.Append(" ) ");


            return SQL.ToString();
        }

        /// <summary>
        /// Extension fields join SET when needEdit() is true and they are not keys; keys join WHERE.
        /// </summary>
        public override string GenUpdateSql()
        {
            StringBuilder FieldText = new StringBuilder();
            StringBuilder WhereText = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;
                        if (attribute.needEdit())
                        {

                            FieldName_Tmp = attribute.UpdFieldName == string.Empty ? prop.Name : attribute.UpdFieldName;
                            ParamName_Tmp = attribute.UpdParamName == string.Empty ? prop.Name : attribute.UpdParamName;

                            if (!attribute.IsPrimary)
                            {
                                if (FieldText.Length != 0)
                                {
                                    FieldText.Append(",");
                                }
                                FieldText.Append("[" + FieldName_Tmp + "]=@" + ParamName_Tmp);
                            }

                            if (attribute.IsPrimary)
                            {
                                if (WhereText.Length != 0)
                                {
                                    WhereText.Append(" and ");
                                }
                                WhereText.Append("[" + FieldName_Tmp + "]=@" + ParamName_Tmp);
                            }
                        }

                    }
                }
            }
            // Unlike attributed properties, an extension key enters WHERE even when its flags lack
            // the edit bit; a non-key extension field enters SET only with the edit bit.
            if (Extended())
            {
                foreach (ExtendData ed in ExtendDataList)
                {
                    if (ed.MDB.needEdit() && !ed.MDB.IsPrimary)
                    {
                        if (FieldText.Length != 0)
                        {
                            FieldText.Append(",");
                        }
                        FieldText.Append("[" + ed.Name + "]=@" + ed.Name);
                    }

                    if (ed.MDB.IsPrimary)
                    {
                        if (WhereText.Length != 0)
                        {
                            WhereText.Append(" and ");
                        }
                        WhereText.Append("[" + ed.Name + "]=@" + ed.Name);
                    }
                }
            }
            SQL.Append("update " + TableName);
            SQL.Append(" set ");
            SQL.Append(FieldText.ToString());
            SQL.Append(" where ");
            SQL.Append(WhereText.ToString());

            return SQL.ToString();
        }

        /// <summary>
        /// Same as the base delete builder, then adds a condition for each extension field with the
        /// delete bit.
        /// </summary>
        public override string GenDeleteSql()
        {
            StringBuilder WhereText = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;
                        if (attribute.needDelete())
                        {
                            FieldName_Tmp = attribute.DelFieldName == string.Empty ? prop.Name : attribute.DelFieldName;
                            ParamName_Tmp = attribute.DelParamName == string.Empty ? prop.Name : attribute.DelParamName;

                            if (WhereText.Length != 0)
                            {
                                WhereText.Append(" and ");
                            }
                            WhereText.Append(FieldName_Tmp + "=@" + ParamName_Tmp);
                        }

                    }
                }

            }
            if (Extended())
            {
                foreach (ExtendData ed in ExtendDataList)
                {
                    if (ed.MDB.needDelete())
                    {
                        if (WhereText.Length > 0)
                        {
                            WhereText.Append(" and ");
                        }
                        // Extension conditions are also unbracketed and are joined to the property
                        // conditions with " and ".
                        WhereText.Append(ed.Name + "=@" + ed.Name);

                    }
                }
            }
            // The check runs after extension fields are added, so an extension field with the
            // delete bit alone is enough to avoid the exception.
            if (WhereText.ToString() == string.Empty)
            {
                throw new NotSupportedException("请增加Model的属性已组成条件");
            }
            SQL.Append(" delete from " + TableName);
            SQL.Append(" where ");
            SQL.Append(WhereText.ToString());

            return SQL.ToString();
        }

        /// <summary>
        /// Soft-delete form of the extended delete, with the same WHERE as GenDeleteSql() above.
        /// </summary>
        public override string GenDeleteSql(string USERID)
        {
            StringBuilder WhereText = new StringBuilder();
            StringBuilder SQL = new StringBuilder();
            string FieldName_Tmp = string.Empty;
            string ParamName_Tmp = string.Empty;

            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            foreach (PropertyDescriptor prop in props)
            {
                foreach (System.Attribute attr in prop.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute attribute = (ModelDBAttribute)attr;
                        if (attribute.needDelete())
                        {
                            FieldName_Tmp = attribute.DelFieldName == string.Empty ? prop.Name : attribute.DelFieldName;
                            ParamName_Tmp = attribute.DelParamName == string.Empty ? prop.Name : attribute.DelParamName;

                            if (WhereText.Length != 0)
                            {
                                WhereText.Append(" and ");
                            }
                            WhereText.Append(FieldName_Tmp + "=@" + ParamName_Tmp);
                        }

                    }
                }

            }
            if (Extended())
            {
                foreach (ExtendData ed in ExtendDataList)
                {
                    if (ed.MDB.needDelete())
                    {
                        if (WhereText.Length > 0)
                        {
                            WhereText.Append(" and ");
                        }
                        WhereText.Append(ed.Name + "=@" + ed.Name);

                    }
                }
            }
            if (WhereText.ToString() == string.Empty)
            {
                throw new NotSupportedException("请增加Model的属性已组成条件");
            }
            // The same quoting applies: quotes in USERID are doubled, and null becomes an empty
            // string.
            SQL.Append(" update " + TableName + " set ISDELETE=1,DELETETIME=getdate(),DELETEUSER='" + (USERID ?? string.Empty).Replace("'", "''") + "'");
            SQL.Append(" where ");
            SQL.Append(WhereText.ToString());

            return SQL.ToString();
        }

        /// <summary>
        /// 将当前实例的值copy到目标对象中
        /// </summary>
        /// <param name="tar"></param>
        public void Copy(ModelObjectBase tar)
        {
            // Values are matched by effective insert column name, not by property name, so two
            // properties with different names but the same InsFieldName are paired.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            PropertyDescriptorCollection tarProps = TypeDescriptor.GetProperties(tar);
            string source = string.Empty;
            string dest = string.Empty;
            // Every attributed source property is compared with every attributed target property,
            // so the work grows with the product of the two counts; properties without
            // ModelDBAttribute are not copied.
            foreach (PropertyDescriptor sourceProp in props)
            {
                foreach (PropertyDescriptor destProp in tarProps)
                {
                    foreach (System.Attribute s in sourceProp.Attributes)
                    {
                        if (s is ModelDBAttribute)
                        {
                            foreach (System.Attribute d in destProp.Attributes)
                            {
                                if (d is ModelDBAttribute)
                                {
                                    ModelDBAttribute sattribute = (ModelDBAttribute)s;
                                    ModelDBAttribute dattribute = (ModelDBAttribute)d;
                                    source = sattribute.InsFieldName == string.Empty ? sourceProp.Name : sattribute.InsFieldName;
                                    dest = dattribute.InsFieldName == string.Empty ? destProp.Name : dattribute.InsFieldName;
                                    if (source == dest) destProp.SetValue(tar, sourceProp.GetValue(this));
                                }
                            }
                        }
                    }
                }
            }

            if (Extended())
            {
                // The same ExtendData objects are appended to the target, so both instances share
                // them, and the target's existing entries are kept.
                foreach (ExtendData ed in ExtendDataList)
                {
                    tar.ExtendDataList.Add(ed);
                }
            }
            if (SaveDic.Count > 0)
            {
                // Dictionary.Add throws ArgumentException when the target already holds a key,
                // which stops the copy after the values and extension fields are already moved.
                foreach (KeyValuePair<string, string> p in SaveDic)
                {
                    tar.SaveDic.Add(p.Key, p.Value);
                }
            }

        }

        /// <summary>
        /// Copies only the save flags to the target; a key the target already has makes Add throw.
        /// </summary>
        public void SetSaveDic(ModelObjectBase tar)
        {
            if (SaveDic.Count > 0)
            {
                foreach (KeyValuePair<string, string> p in SaveDic)
                {
                    tar.SaveDic.Add(p.Key, p.Value);
                }
            }
        }
    }

}

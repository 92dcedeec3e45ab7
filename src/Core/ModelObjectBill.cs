/*
 * Base class for bill models, both header and detail, whose values live either in real properties
 * or in a list of named extended items. Reads go through GetPropertyValue, which tries the real
 * property first and falls back to the extended list. Writes through SetValue and the
 * SetExtendValue overloads always go to the extended list. The database part has three pieces:
 * fetching a new bill number from a stored procedure, checking a row's TimeMark before updates or
 * deletes, and calling the before-delete, after-delete and after-save procedures. The check and
 * the procedures run on the caller's connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.ComponentModel;
using GarriFen.Comm;

namespace GarriFen.Core
{
    [Serializable]
    public abstract class ModelObjectBill : ModelObjectBase
    {
        /// <summary>
        /// 获取单据编号字段名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetBillNoFieldName()
        {
            // Subclasses override these name getters when their tables use other column names, and
            // the lookups below use the getters rather than literal names.
            return "BillNo";
        }

        /// <summary>
        /// 获取状态字段名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetStateFieldName() 
        {
            return "STATE";
        }

        /// <summary>
        /// 获取组织编码字段名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetOrgCode() 
        {
            // Despite its name, this returns a column name, not an organisation code value, like
            // the other getters.
            return "OrgCode";
        }

        /// <summary>
        /// 获取业务类型字段名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetYwTypeFieldName()
        {
            return "YwType";
        }

        /// <summary>
        /// 获取时间戳字段名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetTimeMarkFieldName() 
        {
            return "TimeMark";
        }

        /// <summary>
        /// 获取公司字段名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetCompanyFieldName() 
        {
            return "CORPID";
        }

        /// <summary>
        /// 获取部门字段名称
        /// </summary>
        /// <returns></returns>
        public virtual string GetDeptFieldName() 
        {
            return "SALEDEPT";
        }
        /// <summary>
        /// timemark向前累加
        /// </summary>
        public virtual void TimeMarkNext() 
        {
            // An empty field name turns this into a no-op; detail objects rely on that.
            string timeMarkFieldName = GetTimeMarkFieldName();
            if (!string.IsNullOrEmpty(timeMarkFieldName))
            {
                // GetValue returns text, so the current value is parsed back to an int before
                // being incremented; for example "5" becomes 6.
                int timeMarkValue = Convert.ToInt32(GetValue(timeMarkFieldName));
                timeMarkValue++;
                // Stored through SetValue, which writes to the extended item named after the
                // field.
                SetValue(timeMarkFieldName, timeMarkValue.ToString());
            }
        }
        
        /// <summary>
        /// 获取单据编码的值
        /// </summary>
        /// <returns></returns>
        public virtual object GetBillNoValue() 
        {
            return this.GetPropertyValue(this.GetBillNoFieldName());
        }

        /// <summary>
        /// 获取状态名称的值
        /// </summary>
        /// <returns></returns>
        public virtual object GetStateValue() 
        {
            return this.GetPropertyValue(this.GetStateFieldName());
        }

        #region 附加信息
        //加载ExtendObjectList的Dictionary<string, string>
        public static List<Dictionary<string, string>> getDicList(List<ModelObjectBase> ExtendObjectList)
        {
            // An empty input list gives an empty result; each element contributes its own
            // ExtendDic, in list order.
            List<Dictionary<string, string>> klist = new List<Dictionary<string, string>>();
            if (ExtendObjectList.Count > 0)
            {
                foreach (ModelObjectBase mod in ExtendObjectList)
                {
                    klist.Add(mod.ExtendDic);
                }
            }
            return klist;
        }

        #endregion

        #region 单据信息构建

        /// <summary>
        /// 获取新的单据编码
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual string GetNewBillNo(Database db) 
        {
            string retInfo = string.Empty;
            //单据号返回
            using (DbCommand dbBillNoCmd = db.GetStoredProcCommand("sSysGetBillNo")) 
            {
                // The bill type sent to the procedure is the value of the business-type field,
                // read through the property-then-extended lookup.
                db.AddInParameter(dbBillNoCmd, "ps_BillType", DbType.String, this.GetPropertyValue(this.GetYwTypeFieldName()).ToString());
                db.AddOutParameter(dbBillNoCmd, "ps_BillNo", DbType.String, 20);
                // Executed through db directly, not on a supplied connection or transaction, and
                // the output is read as text of up to 20 characters.
                db.ExecuteNonQuery(dbBillNoCmd);
                retInfo = Convert.ToString(db.GetParameterValue(dbBillNoCmd, "ps_BillNo"));
            }
            return retInfo;
        }
        /// <summary>
        /// 判断数据是否已被修改过
        /// </summary>
        /// <param name="db">数据库操作链接</param>
        /// <param name="idbConn">IDbConnection</param>
        /// <param name="idbTran">IDbTransaction</param>
        /// <param name="listCmd">存储SqlCommand对象的集合</param>
        /// <returns></returns>
        public virtual DBResult CheckTimeMark(Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd) 
        {
            DBResult dResult = new DBResult();
            dResult.Success = true;
            dResult.Message = "";
            // An empty TimeMark field name skips the whole check and returns success; detail
            // objects return an empty name.
            string DB_TimeMark_FieldName = GetTimeMarkFieldName();
            if (!string.IsNullOrEmpty(DB_TimeMark_FieldName))
            {
                //目前程序只有录单保存和录单删除两处操作需要检查TimeMark，需要检查的参数都放到OriDataRow读出的Row对象内了 
                if (this.DbOperationType != DbOperationType.DbotUpd && this.DbOperationType != DbOperationType.DbotDel)
                {
                    // Only updates and deletes are checked; any other operation type returns the
                    // preset success result.
                    return dResult;
                }

                ModelDBAttribute attribute;

                DbCommand selectCmd = null;
                //获取字段名称
                string DB_FieldName = string.Empty;
                //获取传递参数名称
                string DB_ParamName = string.Empty;

                #region SqlCommand构造
                StringBuilder sbSelect = new StringBuilder();
                StringBuilder sbSelectWhere = new StringBuilder();
                // The stored mark is converted to bigint so it can be compared numerically with
                // the model's value below.
                sbSelect.Append("select  convert(bigint ," + DB_TimeMark_FieldName + ") from " + this.TableName);
                sbSelect.Append(" where ");
                //获取该集合
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
                // First pass over the model's properties: it only builds the WHERE text from the
                // primary-key columns, joined with " and ".
                foreach (PropertyDescriptor property in pdc)
                {
                    foreach (Attribute attr in property.Attributes)
                    {
                        if (attr is ModelDBAttribute)
                        {
                            attribute = (ModelDBAttribute)attr;
                            // Only properties that take part in updates can contribute key columns
                            // to the WHERE clause.
                            if (attribute.needEdit())
                            {
                                // An empty UpdFieldName or UpdParamName in the attribute means the
                                // property name itself is used.
                                DB_FieldName = attribute.UpdFieldName == string.Empty ? property.Name : attribute.UpdFieldName;
                                DB_ParamName = attribute.UpdParamName == string.Empty ? property.Name : attribute.UpdParamName;
                                if (attribute.IsPrimary)
                                {
                                    if (sbSelectWhere.Length != 0) sbSelectWhere.Append(" and ");
                                    sbSelectWhere.Append(DB_FieldName + "=@" + DB_ParamName);
                                }
                            }
                        }
                    }
                }
                // Extended items flagged as primary add bracketed column conditions whose
                // parameter names equal the item names.
                if (this.Extended())
                {
                    foreach (ExtendData ed in this.ExtendDataList)
                    {
                        if (ed.MDB.IsPrimary)
                        {
                            if (sbSelectWhere.Length != 0) sbSelectWhere.Append(" and ");
                            sbSelectWhere.Append("[" + ed.Name + "]=@" + ed.Name);
                        }
                    }
                }
                sbSelect.Append(sbSelectWhere.ToString());

                // The command is bound to the caller's connection and transaction, so the read
                // sees the same transaction as the pending changes.
                selectCmd = db.GetSqlStringCommand(sbSelect.ToString());
                selectCmd.Connection = (System.Data.Common.DbConnection)idbConn;
                selectCmd.Transaction = (System.Data.Common.DbTransaction)idbTran;
                #endregion
                // Second pass: it adds one parameter per primary-key property, with the DbType
                // derived from the property's CLR type.
                foreach (PropertyDescriptor property in pdc)
                {
                    foreach (Attribute attr in property.Attributes)
                    {
                        if (attr is ModelDBAttribute)
                        {
                            attribute = (ModelDBAttribute)attr;
                            //IsPrimary为True时，没有组合Update语句，所有判断只需要到IsPrimary
                            if (attribute.needEdit())
                            {
                                #region
                                if (attribute.IsPrimary)
                                {
                                    DB_ParamName = attribute.UpdParamName == string.Empty ? property.Name : attribute.UpdParamName;
                                    DbType tempDbType = TypeConvertUtil.ConverTypeToDbType(property.PropertyType);
                                    db.AddInParameter(selectCmd, "@" + DB_ParamName, tempDbType, property.GetValue(this));
                                }
                                #endregion
                            }
                        }
                    }
                }
                //附加信息，对于主键页进行更新
                if (this.Extended())
                {
                    foreach (ExtendData ed in this.ExtendDataList)
                    {
                        if (ed.MDB.IsPrimary)
                        {
                            // Extended key values are always sent as strings.
                            db.AddInParameter(selectCmd, "@" + ed.Name, System.Data.DbType.String, ed.Value);
                        }
                    }
                }
                // The command is recorded in the caller's list, when one is given, before it runs.
                if (listCmd != null) listCmd.Add(selectCmd);
                // The first column of the first row is compared as a decimal. For example, a
                // stored mark of 7 against a model mark of 6 makes the check fail with the
                // "modified by someone else" message, while 6 against 6 succeeds.
                object dbTimeMark = selectCmd.ExecuteScalar();
                object timeMark = this.GetPropertyValue(this.GetTimeMarkFieldName());
                if (Convert.ToDecimal(dbTimeMark) != Convert.ToDecimal(timeMark))
                {
                    dResult.Success = false;
                    dResult.Message = "数据已被其他人修改!请刷新后重试!";
                }
            }
            return dResult;
        }

        #endregion

        #region 动态业务处理方法

        /// <summary>
        /// 单据删除前特定业务处理
        /// </summary>
        /// <param name="db">数据库操作链接</param>
        /// <param name="idbConn">IDbConnection</param>
        /// <param name="idbTran">IDbTransaction</param>
        /// <returns></returns>
        public virtual DBResult BeforeDeleteHandler(Database db, IDbConnection idbConn, IDbTransaction idbTran)
        {
            // Each of these handlers only chooses a procedure name; the shared logic lives in
            // ProcedureHandlerComm.
            string prcName = "sMsSysBeforeDelete";
            return this.ProcedureHandlerComm(db, idbConn, idbTran, prcName);
        }

        /// <summary>
        /// 单据删除后特定业务处理
        /// </summary>
        /// <param name="db">数据库操作链接</param>
        /// <param name="idbConn">IDbConnection</param>
        /// <param name="idbTran">IDbTransaction</param>
        /// <returns></returns>
        public virtual DBResult AfterDeleteHandler(Database db, IDbConnection idbConn, IDbTransaction idbTran)
        {
            string prcName = "sMsSysAfterDelete";
            return ProcedureHandlerComm(db, idbConn, idbTran, prcName);
        }

        /// <summary>
        /// 保存后处理
        /// </summary>
        /// <param name="db">数据库操作链接</param>
        /// <param name="idbConn">IDbConnection</param>
        /// <param name="idbTran">IDbTransaction</param>
        /// <param name="listCmd">存储SqlCommand对象的集合</param>
        /// <returns></returns>
        public virtual DBResult AfterSaveHandler(Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd)
        {
            string prcName = "sMsSysAfterSave";
            return ProcedureHandlerComm(db, idbConn, idbTran, prcName);
        }

        /// <summary>
        /// 动态处理业务过程公共方法
        /// </summary>
        /// <param name="db">数据库操作链接</param>
        /// <param name="idbConn">IDbConnection</param>
        /// <param name="idbTran">IDbTransaction</param>
        /// <param name="prcName">动态处理业务过程名称</param>
        /// <returns></returns>
        private DBResult ProcedureHandlerComm(Database db, IDbConnection idbConn, IDbTransaction idbTran, string prcName)
        {
            DBResult dResult = new DBResult();
            dResult.Success = true;
            string YwTypeName = this.GetYwTypeFieldName();
            // An empty business-type value means no procedure runs and the result is success with
            // a "no processing needed" message.
            string strYwType = Convert.ToString(GetPropertyValue(YwTypeName));
            if (string.IsNullOrEmpty(strYwType))
            {
                dResult.Success = true;
                dResult.Message = "不需要处理";
                return dResult;
            }
            try
            {
                // The procedure runs on the caller's connection and transaction, so its work
                // commits or rolls back together with the bill's save or delete.
                DbCommand procCmd = db.GetStoredProcCommand(prcName);
                procCmd.Connection = (System.Data.Common.DbConnection)idbConn;
                procCmd.Transaction = (System.Data.Common.DbTransaction)idbTran;
                procCmd.Parameters.Clear();
                // The bill number and business type identify the bill to the procedure.
                db.AddInParameter(procCmd, "ps_BillNo", DbType.String, GetPropertyValue(GetBillNoFieldName()).ToString());
                db.AddInParameter(procCmd, "ps_YwType", DbType.String, strYwType);
                // Only the head's user code and name are sent.
                string opercode = string.Empty;
                string opername = string.Empty;
                // Detail objects have no login fields, so their user code and name stay empty
                // strings.
                if (this is ModelObjectBillHead)
                {
                    ModelObjectBillHead bb = (ModelObjectBillHead)this;
                    opercode = bb.LoginUserCode;
                    opername = bb.LoginUserName;
                }
                db.AddInParameter(procCmd, "ps_UserCode", DbType.String, opercode);
                db.AddInParameter(procCmd, "ps_UserName", DbType.String, opername);
                // The procedure reports through pi_Result, which must equal 1 for success, and
                // ps_Message, of up to 2000 characters.
                db.AddOutParameter(procCmd, "pi_Result", DbType.Int32, 32);
                db.AddOutParameter(procCmd, "ps_Message", DbType.String, 2000);
                procCmd.ExecuteNonQuery();
                dResult.Success = Convert.ToInt32(db.GetParameterValue(procCmd, "pi_Result")) == 1;
                dResult.Message = Convert.ToString(db.GetParameterValue(procCmd, "ps_Message"));
                if (!dResult.Success)
                {
                    // Thrown so that the catch below marks failure while keeping the procedure's
                    // own message.
                    throw new ModelDbException(dResult.Message);
                }
            }
            catch (Exception ex)
            {
                dResult.Success = false;
                // Any other exception replaces the message with the full exception text; either
                // way the method returns a result instead of throwing.
                if (!(ex is ModelDbException))
                {
                    dResult.Message = ex.ToString();
                }
            }
            return dResult;
        }
        #endregion

        #region 属性操作方法
        /// <summary>
        /// 根据属性名称返回对应属性的值
        /// </summary>
        /// <param name="propertyname"></param>
        /// <returns></returns>
        public object GetPropertyValue(string propertyname)
        {
            Type t = null;
            try 
            {
                // Only public properties found by reflection are considered; the name lookup is
                // case-sensitive.
                t = this.GetType();
                System.Reflection.PropertyInfo pi = t.GetProperty(propertyname);
                if (pi != null)
                {
                    object obj = pi.GetValue(this, null);
                    // A property whose text is empty falls back to the extended item of the same
                    // name. For example, a real property holding "" and an extended item holding
                    // "X" give "X".
                    if (string.IsNullOrEmpty(obj.ToString()))
                    {
                        return GetExtendValue(propertyname);
                    }
                    return obj;
                }
                else
                { 
                    return GetExtendValue(propertyname);
                }
            }
            catch
            {
                // Any exception, including a null property value reaching ToString, yields
                // string.Empty rather than propagating.
                return string.Empty;
            }
        }

        public string  GetValue(string propertyname)
        {
            // The string form of GetPropertyValue, so a missing value reads as "".
            return GetPropertyValue(propertyname).ToString();
        }

        public bool isnew() 
        {
            bool retval = false;
            // A bill number of "*" or a blank one marks the bill as not yet numbered.
            if (GetValue(GetBillNoFieldName()) == "*")
            {
                retval = true;
            }
            //Guid赋初始值
            else if (string.IsNullOrWhiteSpace(GetValue(GetBillNoFieldName())))
            {
                retval = true;
            }
            return retval;
        }
        public int GetInt32(string propertyname)
        {
            string strValue = GetPropertyValue(propertyname).ToString();
            int retValue = 0;
            // Unparseable text leaves 0. For example, "12" gives 12, while "abc" and "12.5" give
            // 0.
            isNumberic(strValue, out retValue);
            return retValue;
        }

        public decimal GetDecimal(string propertyname)
        {
            string strValue = GetPropertyValue(propertyname).ToString();
            decimal retValue = 0;
            // As with GetInt32, text that does not convert yields 0.
            isDecimal(strValue, out retValue);
            return retValue;
        }
        protected bool isNumberic(string message, out int result)
        {
            result = 0;
            try
            {
                result = Convert.ToInt32(message);
                return true;
            }
            catch
            {
                return false;
            }
        }

        protected bool isDecimal(string message, out decimal result)
        {
            result = 0;
            try
            {
                result = Convert.ToDecimal(message);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool GetBoolen(string propertyname)
        {
            string strValue = GetPropertyValue(propertyname).ToString();
            bool Results = false;
            // Only blank text, "false", "False" and "0" count as false; "FALSE", "no" or "1" give
            // true.
            if (strValue.Trim() == "" || strValue == "false" || strValue == "False" || strValue == "0")
                Results = false;
            else
                Results = true;
            return Results;
        }
        public decimal GetMoney(string propertyname)
        {
            try
            {
                return Convert.ToDecimal(GetValue(propertyname));
            }
            catch
            {
                // Unlike GetDecimal, a failed conversion here returns -1 rather than 0.
                return -1;
            }
        }

        /// <summary>
        /// 设置指定属性的值
        /// </summary>
        /// <param name="propertyname"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetPropertyValue(string propertyname, object value)
        {
            Type t = null;
            try 
            {
                t = this.GetType();
                System.Reflection.PropertyInfo pi = t.GetProperty(propertyname);
                if (pi != null)
                {
                    // The value must already match the property's type; a type mismatch from
                    // reflection is not caught here.
                    pi.SetValue(this, value, null);
                    return true;
                }
                else
                {
                    // A name that is not a public property becomes, or updates, an extended item
                    // holding the value's text.
                    return SetExtendValue(propertyname,value.ToString());
                }
                
            }
            catch (NullReferenceException nullEx)
            {
                // A null reference, such as a null value for an unknown name, is rethrown with the
                // type and property name.
                throw new Exception(t.ToString() + "中没有("+ propertyname +")属性!错误信息:" + nullEx.ToString());
            }
        }
        /// <summary>
        /// 传入数据集对象实现属性值的设置
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public bool SetPropertyValue(IDataReader reader)
        {
            //循环传入数据集的所有列，设置同名属性的值
            for (int i = 0; i < reader.FieldCount; i++)
            {
                try
                {
                    // Every column is sent as text; a DBNull column value becomes "".
                    this.SetPropertyValue(reader.GetName(i),Convert.ToString(reader.GetValue(i)));
                }
                catch (NullReferenceException nullEx)
                {
                    //获取为空那么抛出异常信息
                    throw nullEx;
                }
            }
            return true;
        }


        #region 数据库参数操作
        public bool AddDBParam(string propertyName, object propertyValue)
        { 
        
            return false;
        }
        #endregion

        #endregion

        #region 附加信息操作方法
        /// <summary>
        /// 根据名称获取附加信息的值
        /// </summary>
        /// <param name="propertyname"></param>
        /// <returns></returns>
        public object GetExtendValue(string propertyname)
        {
            // This returns the first item whose name matches exactly, or string.Empty when there
            // is no list or no match.
            if (Extended())
            {
                foreach (ExtendData ed in this.ExtendDataList)
                {
                    if (ed.Name == propertyname)
                        return ed.Value;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 根据相关信息添加信息
        /// </summary>
        /// <param name="propertyname">名称对应MSdataDictionary.name</param>
        /// <param name="value">值对应MSdataDictionary.val</param>
        /// <returns></returns>
        public bool SetExtendValue(string propertyname, string value)
        {
            if (Extended())
            {
                // An existing item is updated in place; a new name is appended through
                // AddExtendDate.
                if (Have(propertyname))
                {
                    foreach (ExtendData ed in this.ExtendDataList)
                    {
                        if (ed.Name == propertyname)
                        {
                            ed.Value = value;
                            return true;
                        }
                    }
                }
                else
                {
                    this.AddExtendDate(propertyname, value);
                    return true;
                }
            }
            else
            {
                this.AddExtendDate(propertyname, value);
                return true;
            }
            // False is reached only when Have reports the name but no item's Name equals it.
            return false;
        }

        //根据传过来的reader给实体赋值
        public bool SetExtendValue(IDataReader reader, bool upper = false)
        {
            //循环reader，根据列名查询对应实体的值，为其复制。

            for (int i = 0; i < reader.FieldCount; i++)
            {
                string strColName = reader.GetName(i);
                string strValue = Convert.ToString(reader.GetValue(i));
                // Only the values are uppercased; column names are used as they are.
                if (upper) strValue = strValue.ToUpper();
                try
                {
                    this.SetExtendValue(strColName, strValue);
                }
                catch (NullReferenceException nullEx)
                {
                    //获取为空那么抛出异常信息
                    throw nullEx;
                }
            }
            return true;
        }
        //根据dataTable和dataRow传过来的值设置实体附加值
        public bool SetExtendValue(DataTable table,DataRow row)
        {
            //根据传过来table获取 所有的列（附加表的时候，实例化ModelObjectbill的所有属性都是动态获取的）其值肯定为空
            //但是会创建相同名称的附加对象，ExtendData。因此只需根据column名称获取dataRow的值对应传进去即可
            string[] columnlist = GetColumnsByDataTable(table);
            int i = 0;
            foreach (string item in columnlist)
            {
                // Values are taken by position, so the row must have the table's column order.
                string val = row[i].ToString();
                SetValue(item, val);//设置实体附加列的值
                i++;
            }
            return true;
        }

        //根据dataTable获取的所有列名
        public static string[] GetColumnsByDataTable(DataTable dt)
        {
            string[] columnNames = null;
            // A table with no columns gives null rather than an empty array.
            if (dt.Columns.Count > 0)
            {
                columnNames = new string[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    columnNames[i] = dt.Columns[i].ColumnName;
                }
            }
            return columnNames;
        }

        //赋值保存列SetValue
        public void SetExtendValue_Save(Dictionary<string, string> SaveDicList)//.set方式退化
        {
            foreach (KeyValuePair<string, string> kvp in SaveDicList)
            {
                try
                {
                    // A null dictionary value is stored as an empty string.
                    if (kvp.Value == null)
                    {
                        this.SetExtendValue(kvp.Key, "");
                    }
                    else
                        this.SetExtendValue(kvp.Key, kvp.Value);
                }
                catch (NullReferenceException nullEx)
                {
                    //获取为空那么抛出异常信息
                    throw nullEx;
                }
            }
        }
        //赋值保存列 置为Null
        public void SetExtendValue_Null(Dictionary<string, string> SaveDicList)
        {
            foreach (KeyValuePair<string, string> kvp in SaveDicList)
            {
                try
                {
                    // The dictionary's values are ignored; every key is set to "".
                    this.SetExtendValue(kvp.Key, "");
                }
                catch (NullReferenceException nullEx)
                {
                    //获取为空那么抛出异常信息
                    throw nullEx;
                }
            }
        }
        //获取对应的数据库表列
        public void GetTableField(Database db)
        {
            //手动检索列名
            SaveDic.Clear();
            // This reads SQL Server's system catalogs for the user table named TableName. CanSave
            // is 0 for timestamp and image columns and 1 for all others, so SaveDic holds "0" or
            // "1" per column name.
            string strSql = "select sc.name Name, case when st.name='timestamp' then 0 when st.name='image' then 0 else 1 end CanSave " +
                "from syscolumns sc,systypes st " +
                "where sc.xtype=st.xtype and sc.id in(select id from sysobjects " +
                "where xtype='U' and name=@TableName)";
            using (DbCommand cmd = db.GetSqlStringCommand(strSql))
            {
                db.AddInParameter(cmd, "@TableName", DbType.String, TableName);
                using (IDataReader colDataReader = db.ExecuteReader(cmd))
                {
                    while (colDataReader.Read())
                    {
                        string s1 = Convert.ToString(colDataReader["Name"]);
                        // Joining on xtype can return one column more than once, for example when
                        // several types share an xtype, so only the first row per name is kept.
                        if (!SaveDic.ContainsKey(s1))
                            SaveDic.Add(s1, Convert.ToString(colDataReader["CanSave"]));
                    }
                }
            }
        }

        //由JSon字符串反序列化所需要的实体
        public static T Deserialize<T>(string json)
        {
            T obj = System.Activator.CreateInstance<T>();
            string str = json;
            // A null JSON string is passed on as an empty string.
            if (json == null) str = string.Empty;
            obj = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(str);
            return obj;
        }

        //该方法实现了对ModelObject里面 附加表的每个列（只返回不为空的值）赋值操作
        public void SetValue(Database db, string JsonStr)
        {
            // Refreshes SaveDic from the table before applying a flat JSON object of string pairs
            // to the extended items.
            GetTableField(db);
            Dictionary<string, string> dic = Deserialize<Dictionary<string, string>>(JsonStr);
            SetExtendValue_Save(dic);
        }
        public void SetValue(Database db, Dictionary<string, string> Dic)
        {
            // Unlike the JSON overload, this does not refresh SaveDic.
            SetExtendValue_Save(Dic);
        }
        public void SetValue(Dictionary<string, string> Dic)
        {
            SetExtendValue_Save(Dic);
        }
        //赋值保存列
        public void SetValue(string Name, string Value)
        {
            // Always writes to the extended list, even when a real property of the same name
            // exists.
            this.SetExtendValue(Name, Value);
        }

        public Boolean isNull(string Name)
        {
            // Null, empty and whitespace-only values count as null.
            if (string.IsNullOrWhiteSpace(GetValue(Name)))
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// 非空并设置默认值
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="DefValue"></param>
        public void setNoNullDef(string Name, string DefValue = "0")
        {
            if (isNull(Name))
            {
                // The default is applied only when the current value is blank; for example, a
                // blank field with no default given becomes "0".
                SetValue(Name, DefValue);
            }
        }
        /// <summary>
        /// 赋值非空
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Value"></param>
        public void setValue_NoNull(string Name, string Value)
        {
            // A blank incoming value leaves the current value untouched.
            if (!string.IsNullOrWhiteSpace(Value))
            {
                SetValue(Name, Value);
            }
        }
        /// <summary>
        /// 设置checkbox转换成数据库tinyint 0/1
        /// </summary>
        /// <param name="Name"></param>
        public void SetBoolToTinyint(string Name)
        {
            string bValue = this.GetExtendValue(Name).ToString();
            // Only the exact text "true", read from the extended list, maps to "1"; "True", "on"
            // or a missing item give "0".
            if (bValue == "true")
            {
                this.SetExtendValue(Name, "1");
            }
            else
            {
                this.SetExtendValue(Name, "0");
            }
        }
        #endregion 附加信息操作方法
    }
}

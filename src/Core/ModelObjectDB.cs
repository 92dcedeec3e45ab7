/*
 * Saves trees of model objects and deletes single objects, running each call in one database
 * transaction and binding statement parameters from properties tagged with ModelDBAttribute. Save
 * opens a connection and transaction, runs BeforeSaveHandler, writes each top object's own row and
 * then its body lists recursively, runs AfterSaveHandler, and commits only if every step reported
 * success. Each step returns a DBResult, and a failed one is rethrown as ModelDbException so a
 * single catch rolls the whole call back. Commands built during Save go into one shared list that
 * is disposed when Save ends. Delete runs caller-supplied SQL strings before the generated delete,
 * in the same transaction.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using GarriFen.Comm;
using GarriFen.Logging;
using System.Collections.Generic;
using GarriFen.Define;
using System.Data.OracleClient;


namespace GarriFen.Core
{
    /// <summary>
    /// Variant of the base class whose members hide the base ones with "new" instead of overriding
    /// them. These versions run only when the call is made through a ModelObjectDB reference. Its
    /// Save writes the success log only for the default database.
    /// </summary>
    public class ModelObjectDB : ModelObjectDB_Base
    {
        /// <summary>
        /// 保存单组界面
        /// </summary>
        public new  DBResult Save(ModelObjectBase modData, string dbname = "")
        {
            // A null object returns a failed result at once, before any connection is opened.
            DBResult result = new DBResult();
            if (modData == null)
            {
                result.Success = false;
                result.Message = "没有输入任何需要修改的数据";
                return result;
            }
            // Wraps the single object in a one-item list so the list overload does all the work,
            // including the transaction and logging.
            List<ModelObjectBase> dList = new List<ModelObjectBase>();
            dList.Add(modData);
            return Save(dList, dbname);
        }

        /// <summary>
        /// 保存多组主体对象
        /// </summary>
        public new DBResult Save(List<ModelObjectBase> dataList, string dbname = "")
        {
            // Default failure result; its message is what the caller sees only if a
            // ModelDbException escapes before any step has reassigned result.
            DBResult result = new DBResult();
            result.Success = false;
            result.Message = "保存数据出错";
            // Collects every DbCommand built by the save steps and handlers, so the finally block
            // can dispose them whether the save commits or rolls back.
            List<DbCommand> listCmd = new List<DbCommand>();

            // Null, empty or whitespace-only dbname selects the default configured database; any
            // other value is looked up as a named database.
            Database db = String.IsNullOrWhiteSpace(dbname) ? DatabaseFactory.CreateDatabase() : DatabaseFactory.CreateDatabase(dbname);
            using (DbConnection dbConn = db.CreateConnection())
            {
                dbConn.Open();
                // Every statement of this save shares this one connection and transaction, so
                // either all rows are written or none are.
                IDbTransaction idbTran = dbConn.BeginTransaction();

                try
                {
                    // Runs first and inside the transaction, so statements a subclass issues here
                    // are undone on rollback. listCmd is passed by ref, so a handler may add
                    // commands or replace the list, and the finally block disposes whatever list
                    // is held at the end. This class's own handler slot is called, not the base
                    // class's.
                    result = BeforeSaveHandler(dataList, db, dbConn, idbTran,ref listCmd);
                    if (!result.Success)
                    {
                        // Throwing sends a failed DBResult down the rollback path; result already
                        // holds the failing step's message, and the catch keeps it because the
                        // exception is a ModelDbException.
                        throw new ModelDbException(result.Message);
                    }

                    

                    // Objects are saved in list order and the first failure stops the loop, so
                    // later objects are never tried. An empty list writes no rows but still runs
                    // both handlers and commits.
                    foreach (ModelObjectBase modeldata in dataList)
                    {
                        result = SaveHeadAndBodyList(listCmd,db, dbConn, idbTran, modeldata);
                        if (!result.Success)
                            throw new ModelDbException(result.Message);
                    }
                    // Runs after all objects are written and before commit, so a handler can work
                    // on the rows just written through the same transaction and cancel the whole
                    // save by returning failure.
                    result = AfterSaveHandler(dataList, db, dbConn, idbTran,ref listCmd);
                    if (!result.Success)
                    {
                        throw new ModelDbException(result.Message);
                    }
                    // Commit happens only after every step succeeded; Success and Message are then
                    // overwritten, so whatever message the handlers returned is discarded.
                    idbTran.Commit();
                    result.Success = true;
                    result.Message = "数据保存成功";
                    // Success is logged only when dbname selected the default database; errors
                    // below are logged for every database.
                    if (String.IsNullOrWhiteSpace(dbname)) LoggingUtil.Write(result.Message, LoggingCategory.General, LogType.MessageType);
                }
                catch (Exception e)
                {
                    //回滚事务
                    idbTran.Rollback();
                    // Any exception reaches here, both ModelDbExceptions raised from failed steps
                    // and errors thrown by the database or a handler.
                    result.Success = false;
                    // A ModelDbException's message was already placed in result by the failed
                    // step, so it is kept; any other exception replaces Message with its full
                    // text, stack trace included.
                    if (!(e is ModelDbException))
                    {
                        result.Message = e.ToString();
                    }

                    // The full exception text is logged whichever database was used.
                    LoggingUtil.Write(e.ToString(), LoggingCategory.General, LogType.ErrorType);

                }
                finally
                {
                    // Disposes the commands collected by SaveHead, SaveBodyList and the handlers;
                    // null entries are skipped.
                    foreach (DbCommand cmd in listCmd)
                    {
                        if (cmd != null)
                            cmd.Dispose();
                    }
                    // Closes the connection before the using block disposes it; this runs on both
                    // the commit and the rollback path.
                    dbConn.Close();
                }


            }
            return result;
        }

        #region  SaveHeadAndBodyList
        /// <summary>
        /// Writes one top object: its own row first, then each of its body lists in order, all on
        /// the shared transaction. The first failure stops the work and returns a failed DBResult
        /// carrying that step's message, which Save then turns into a rollback.
        /// </summary>
        private DBResult SaveHeadAndBodyList(List<DbCommand> cmdList, Database db, IDbConnection idbConn, IDbTransaction idbTran, ModelObjectBase modeldata)
        {

            DBResult result = new DBResult();
            result.Success = false;
            try
            {
                result = SaveHead(cmdList, db, idbConn, idbTran, modeldata);
                if (!result.Success)
                {
                    throw new ModelDbException(result.Message);
                }

                // A null BodyList means the object has only its own row; each inner list may mix
                // inserts, updates and deletes.
                if (modeldata.BodyList != null)
                {
                    //保存明细
                    foreach (List<ModelObjectBase> moblist in modeldata.BodyList)
                    {
                        result = SaveBodyList(cmdList, db, idbConn, idbTran, moblist);
                        if (!result.Success)
                        {
                            throw new ModelDbException(result.Message);
                        }
                    }
                }

                // Reached only when the head row and every body list succeeded.
                result.Success = true;
                result.Message = "保存成功";
            }
            catch (Exception e)
            {
                // For the ModelDbException thrown above this is the failing step's own message,
                // passed up unchanged.
                result.Message = e.Message;
                result.Success = false;

            }

            return result;
        }

        /// <summary>
        /// Chooses the statement by DbOperationType: insert or update SQL for those two values,
        /// delete SQL for any other value. The command runs on the shared connection and
        /// transaction, and errors are returned as a failed DBResult rather than rethrown.
        /// </summary>
        private DBResult SaveHead(List<DbCommand> cmdList, Database db, IDbConnection idbConn, IDbTransaction idbTran, ModelObjectBase modeldata)
        {
            DBResult result = new DBResult();
            result.Success = false;
            try
            {
                DbCommand cmd = null;
                if (modeldata.DbOperationType == DbOperationType.DbotIns)
                {
                    cmd = db.GetSqlStringCommand(modeldata.GenInsertSql());
                }
                else if (modeldata.DbOperationType == DbOperationType.DbotUpd)
                {
                    cmd = db.GetSqlStringCommand(modeldata.GenUpdateSql());
                }
                else
                {
                    cmd = db.GetSqlStringCommand(modeldata.GenDeleteSql());
                }
                // Added before it runs, so Save's finally block disposes it even when binding or
                // execution throws.
                cmdList.Add(cmd);


                // Binding to the shared connection and transaction makes this statement part of
                // Save's single unit of work.
                cmd.Connection = (DbConnection)idbConn;
                cmd.Transaction = (DbTransaction)idbTran;

                // Parameters come from the object's tagged properties for the same operation type
                // that picked the SQL, so placeholders and parameters match.
                SetDbParam(modeldata, db, cmd);
                cmd.ExecuteNonQuery();
                result.Success = true;
                result.Message = "保存成功";
            }
            catch (Exception e)
            {
                result.Success = false;
                //判断是否主键冲突
                if (e is OracleException && e.Message.Contains("ORA-00001"))
                {
                    result.Message = "数据保存出现异常：" + "数据已经存在,请刷新后再试";
                }
                else
                {
                    result.Message = "数据保存出现异常!" + e.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Saves one body list and reuses one command per operation type. The first insert item's
        /// GenInsertSql text builds the insert command, and later insert items only rebind
        /// parameters on it (update and delete work the same way), so all items of one type must
        /// produce the same SQL text. Example: [Ins A, Upd B, Ins C] builds two commands, runs the
        /// insert with A's values and then C's, and runs the update once.
        /// </summary>
        private DBResult SaveBodyList(List<DbCommand> cmdList, Database db, IDbConnection idbConn, IDbTransaction idbTran, List<ModelObjectBase> moblist)
        {
            DBResult result = new DBResult();
            result.Success = false;
            try
            {
                //用法:使用insert,update,Del语句模板,将对象Body转换后批量插入
                DbCommand cmdUpt = null, cmdIns = null, cmdDel = null;
               
                foreach (ModelObjectBase mod in moblist)
                {

                    // An item whose type is none of the three runs no statement, but its nested
                    // body lists below are still saved.
                    switch (mod.DbOperationType)
                    {
                        case DbOperationType.DbotIns:
                            if (cmdIns == null)
                            {
                                cmdIns = db.GetSqlStringCommand(mod.GenInsertSql());
                                cmdIns.Connection = (DbConnection)idbConn;
                                cmdIns.Transaction = (DbTransaction)idbTran;
                                cmdList.Add(cmdIns);

                            }
                            // SetDbParam clears the previous item's parameters before binding this
                            // item's, which is what makes reusing cmdIns correct.
                            SetDbParam(mod, db, cmdIns);
                            cmdIns.ExecuteNonQuery();
                            break;
                        case DbOperationType.DbotUpd:
                            if (cmdUpt == null)
                            {
                                cmdUpt = db.GetSqlStringCommand(mod.GenUpdateSql());
                                cmdUpt.Connection = (DbConnection)idbConn;
                                cmdUpt.Transaction = (DbTransaction)idbTran;
                                cmdList.Add(cmdUpt);
                            }
                            // The same reuse applies here: the SQL text comes from the first
                            // update item in this list.
                            SetDbParam(mod, db, cmdUpt);
                            cmdUpt.ExecuteNonQuery();
                            break;
                        case DbOperationType.DbotDel:
                            if (cmdDel == null)
                            {
                                cmdDel = db.GetSqlStringCommand(mod.GenDeleteSql());
                                cmdDel.Connection = (DbConnection) idbConn;
                                cmdDel.Transaction = (DbTransaction) idbTran;
                                cmdList.Add(cmdDel);
                            }
                            // The delete command likewise keeps the first delete item's SQL text
                            // and only takes new parameter values.
                            SetDbParam(mod, db, cmdDel);
                            cmdDel.ExecuteNonQuery();
                            break;
                    }
                //保存细单的明细
                    if (mod.BodyList != null)
                    {
                        // Each item's nested lists are saved right after that item's own row.
                        // Every recursion level keeps its own three command slots but adds them to
                        // the same cmdList, so all of them are disposed by Save.
                        foreach (List<ModelObjectBase> bodydata in mod.BodyList)
                        {
                            result = SaveBodyList(cmdList, db, idbConn, idbTran, bodydata);
                            if (!result.Success)
                            {
                                // Turned into this level's failed result by the catch below, which
                                // adds the prefix again, so each nesting level prefixes the
                                // message once more.
                                throw new ModelDbException(result.Message);
                            }
                        }
                    }
                }
                // Reached only after every item and all nested lists succeeded; an empty list
                // succeeds without building any command.
                result.Success = true;
                result.Message = "保存成功";
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = "保存出现异常!" + e.Message;
            }
            return result;
        }
        #endregion

        #region 扩展虚方法
        /// <summary>
        /// 数据保存前的处理,可追加执行的命令,如对生产订单的编辑，同时需要对齐产生连续生产订单进行更新
        /// </summary>
        protected virtual DBResult BeforeSaveHandler(
                                    List<ModelObjectBase> dataList,
                                    Database db,
                                    IDbConnection idbConn,
                                    IDbTransaction idbTran,
                                    ref List<DbCommand> listCmd)
        {
            // Default hook: does nothing and reports success. This declaration hides the base
            // class's handler, so ModelObjectDB.Save calls this slot and its overrides. An
            // override can run statements on idbConn and idbTran, add them to listCmd for
            // disposal, or return failure to roll back the whole save.
            DBResult result = new DBResult();
            result.Success = true;
            result.Message = "";

            return result;
        }

        /// <summary>
        /// 数据保存后的处理
        /// </summary>
        protected virtual DBResult AfterSaveHandler(
                                    List<ModelObjectBase> dataList, 
                                    Database db,
                                    IDbConnection idbConn, 
                                    IDbTransaction idbTran,
                                    ref List<DbCommand> listCmd)
        {

            // Default hook: does nothing and reports success. On success its Message is discarded
            // because Save overwrites it after commit; a failed result's Message becomes the
            // save's error message.
            DBResult result = new DBResult();
            result.Success = true;
            result.Message = "";
            return result;
        }

        #endregion 扩展虚方法


        #region IModelObjectDB Members


        #region  DbDelete
        /// <summary>
        ///  根据主键删除数据
        /// </summary>      
        /// <returns></returns>
        public new  DBResult Delete(ModelObjectBase modeldata, params string[] sqllist)
        {
            // A null object returns a failed result without touching the database.
            DBResult result = new DBResult();
            if (modeldata == null)
            {
                result.Success = false;
                result.Message = "没有输入任何需要修改的数据";
                return result;
            }
            // Forces delete mode on the caller's own object so SetDbParam binds the delete
            // parameters; the object stays in delete mode after the call returns.
            modeldata.DbOperationType = DbOperationType.DbotDel;
            // Always the default database; this overload has no database-name parameter.
            Database db = DatabaseFactory.CreateDatabase();
            using (DbConnection dbConn = db.CreateConnection())
            {

                dbConn.Open();
                IDbTransaction idbTran = dbConn.BeginTransaction();

                try
                {
                    // Extra SQL strings run first, in the order given and without parameters, in
                    // the same transaction as the row delete. A failure in any of them or in the
                    // delete undoes all of them; with no strings only the delete runs.
                    foreach (string strsql in sqllist)
                    {
                        using (DbCommand ccmd = db.GetSqlStringCommand(strsql))
                        {
                            // Passing idbTran makes the library run the command on that
                            // transaction's connection, so the command needs no connection of its
                            // own.
                            db.ExecuteNonQuery(ccmd, idbTran);
                        }
                    }

                    // The delete SQL is generated from the object, and the values of properties
                    // marked for delete are bound as its parameters.
                    using (DbCommand cmd = db.GetSqlStringCommand(modeldata.GenDeleteSql()))
                    {
                        SetDbParam(modeldata, db, cmd);

                        db.ExecuteNonQuery(cmd, idbTran);
                    }
                    idbTran.Commit();
                    result.Success = true;
                    result.Message = "删除数据成功";
                    // Success is logged for every successful delete, since only the default
                    // database is used.
                    LoggingUtil.Write(result.Message, LoggingCategory.General, LogType.MessageType);
                }
                catch (Exception e)
                {
                    //回滚事务
                    idbTran.Rollback();
                    result.Success = false;
                    // Errors other than ModelDbException put their full text and stack trace into
                    // Message.
                    if (!(e is ModelDbException))
                    {
                        result.Message = e.ToString();
                    }

                    LoggingUtil.Write(e.ToString(), LoggingCategory.General, LogType.ErrorType);

                }
                finally
                {
                    dbConn.Close();
                }


            }
            return result;
        }

        /// <summary>
        /// Same steps as the other Delete, except that USERID is passed to GenDeleteSql, so the
        /// generated delete text can depend on it.
        /// </summary>
        public new DBResult Delete(ModelObjectBase modeldata, string USERID, bool updelete, params string[] sqllist)
        {
            DBResult result = new DBResult();
            if (modeldata == null)
            {
                result.Success = false;
                result.Message = "没有输入任何需要修改的数据";
                return result;
            }
            // Forces delete mode on the caller's object, as the other overload does.
            modeldata.DbOperationType = DbOperationType.DbotDel;
            Database db = DatabaseFactory.CreateDatabase();
            using (DbConnection dbConn = db.CreateConnection())
            {
                dbConn.Open();
                IDbTransaction idbTran = dbConn.BeginTransaction();

                try
                {
                    // Extra SQL runs before the generated delete, and both share one transaction.
                    foreach (string strsql in sqllist)
                    {
                        using (DbCommand ccmd = db.GetSqlStringCommand(strsql))
                        {
                            db.ExecuteNonQuery(ccmd, idbTran);
                        }
                    }
                    // USERID only shapes the SQL text; parameters are bound exactly as in the
                    // other overload.
                    using (DbCommand cmd = db.GetSqlStringCommand(modeldata.GenDeleteSql(USERID)))
                    {
                        SetDbParam(modeldata, db, cmd);
                        db.ExecuteNonQuery(cmd, idbTran);
                    }
                    // Commits the extra statements and the delete together.
                    idbTran.Commit();
                    result.Success = true;
                    result.Message = "删除数据成功";
                    LoggingUtil.Write(result.Message, LoggingCategory.General, LogType.MessageType);
                }
                catch (Exception e)
                {
                    //回滚事务
                    idbTran.Rollback();
                    result.Success = false;
                    // The same message handling as the other overload: other exceptions store
                    // their full text.
                    if (!(e is ModelDbException))
                    {
                        result.Message = e.ToString();
                    }

                    LoggingUtil.Write(e.ToString(), LoggingCategory.General, LogType.ErrorType);

                }
                finally
                {
                    // Closes the connection on both the commit and the rollback path.
                    dbConn.Close();
                }


            }
            return result;
        }

        #endregion DbDelete



        #endregion

        #region 私有方法
        /// <summary>
        /// 根据数据类型操作,设置数据库操作参数
        /// </summary>
        /// <param name="data">对象数据</param>
        /// <param name="db">语句模板</param>
        /// <param name="cmd">命令</param>
        protected new virtual void SetDbParam(ModelObjectBase data, Database db, DbCommand cmd)
        {
            // Declared new virtual, so this class's Save and Delete call this copy while
            // base-typed calls reach the base class's version.
            string strParamName = string.Empty;
            DbType cst;
            //动态绑定,类的属性和数据库之间的关系,设置类的哪些属性对应数据库字段
            PropertyDescriptorCollection ps = TypeDescriptor.GetProperties(data);
            // Clearing first lets one command be reused across items: each call replaces the
            // previous item's values instead of adding parameters with duplicate names.
            cmd.Parameters.Clear();
            // Reflects over the object's runtime properties via TypeDescriptor; only properties
            // carrying a ModelDBAttribute become parameters, and the attribute's check for the
            // current operation decides which of them are bound.
            foreach (PropertyDescriptor p in ps)
            {
                foreach (Attribute attr in p.Attributes)
                {
                    if (attr is ModelDBAttribute)
                    {
                        ModelDBAttribute mdb = (ModelDBAttribute)attr;

                        //插入
                        if (data.DbOperationType == DbOperationType.DbotIns)
                        {
                            if (mdb.needInsert())
                            {
                                // An empty InsParamName names the parameter after the property;
                                // for example, a property Qty becomes parameter Qty. Otherwise the
                                // attribute's name is used to match the placeholder in the
                                // generated SQL.
                                strParamName = mdb.InsParamName == string.Empty ? p.Name : mdb.InsParamName;
                                // The DbType is taken from the property's declared type, not from
                                // the runtime value.
                                cst = TypeConvertUtil.ConverTypeToDbType(p.PropertyType);
                                db.AddInParameter(cmd, strParamName, cst, p.GetValue(data));
                            }//数据编辑
                        }
                        else if (data.DbOperationType == DbOperationType.DbotUpd)
                        {
                            if (mdb.needEdit())
                            {
                                // Update mode uses UpdParamName, with the same fallback to the
                                // property name.
                                strParamName = mdb.UpdParamName == string.Empty ? p.Name : mdb.UpdParamName;
                                cst = TypeConvertUtil.ConverTypeToDbType(p.PropertyType);
                                db.AddInParameter(cmd, strParamName, cst, p.GetValue(data));
                            }
                        }
                        else //删除
                        {
                            // Any type other than insert or update binds delete parameters,
                            // matching SaveHead's choice of delete SQL for those values.
                            if (mdb.needDelete())
                            {
                                // Delete mode uses DelParamName, falling back to the property
                                // name.
                                strParamName = mdb.DelParamName == string.Empty ? p.Name : mdb.DelParamName;
                                cst = TypeConvertUtil.ConverTypeToDbType(p.PropertyType);
                                db.AddInParameter(cmd, strParamName, cst, p.GetValue(data));
                            }
                        }
                    }
                }
            }

            //如果对象是扩展对象,还需要添加扩展字段数据
            if (data.Extended())
            {
                // Extended fields are added after the reflected properties, each as a string
                // parameter named item.Name, with the same per-operation check from item.MDB.
                foreach (var item in data.ExtendDataList)
                {
                    //插入
                    if (data.DbOperationType == DbOperationType.DbotIns)
                    {
                        if (item.MDB.needInsert())
                        {
                            db.AddInParameter(cmd, item.Name, DbType.String, item.Value);
                        }
                        //数据编辑
                    }
                    else if (data.DbOperationType == DbOperationType.DbotUpd)
                    {
                        if (item.MDB.needEdit())
                        {
                            db.AddInParameter(cmd, item.Name, DbType.String, item.Value);
                        }
                    }
                    else //删除
                    {
                        if (item.MDB.needDelete())
                        {
                            db.AddInParameter(cmd, item.Name, DbType.String, item.Value);
                        }
                    }
                }

            }
        }
        #endregion
    }
}

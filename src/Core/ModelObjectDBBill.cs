/*
 * Bill-specific save hooks for ModelObjectDB. Before the save, each inserted header without a bill
 * number gets a new one, and the header's number is pushed down through nested body lists by
 * mutual recursion. Updated headers get a time-mark check. After the save, each bill's own
 * after-save handler runs once per distinct bill number. Both hooks turn exceptions into a failed
 * DBResult instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using GarriFen.Comm;

namespace GarriFen.Core
{
    public class ModelObjectDBBill : ModelObjectDB
    {
        /// <summary>
        /// 保存单据头 子集之前，为保存设置单据号的属性值
        /// </summary>
        /// <returns></returns>
        protected override DBResult BeforeSaveHandler(List<ModelObjectBase> dataList, Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            dbr.Message = "";
            try
            {
                foreach (ModelObjectBase modeldata in dataList)
                {
                    // Every item must be a ModelObjectBill; otherwise the cast throws, and the
                    // catch below reports the full exception text.
                    ModelObjectBill modelbill = (ModelObjectBill)modeldata;
                    //首先判断如果是增加则取得单据号,并且设置主表单据号的属性
                    if (modelbill.DbOperationType == DbOperationType.DbotIns)
                    {
                        string billno = modelbill.GetBillNoValue().ToString();
                        // An empty value or "*" means no number has been assigned yet.
                        if (billno == string.Empty || billno == "*")
                        {
                            // Calls the bill's own GetNewBillNo, not the private helper of the
                            // same name below.
                            billno = modelbill.GetNewBillNo(db);
                            modelbill.SetPropertyValue(modelbill.GetBillNoFieldName(), billno);
                            // Checked after the property is set, and the throw aborts the whole
                            // loop, so later items are left unprocessed.
                            if (billno == "" || billno == "*") throw new ModelDbException("取得单据号出现错误!");
                        }
                    }
                    //设置子表中的单据号 需要将整个数据结构通过递归检查
                    if (modeldata.BodyList != null)
                    {
                        foreach (List<ModelObjectBase> p in modeldata.BodyList)
                        {
                            // Runs for every operation type, so body rows of an updated bill
                            // receive the header's existing number. dbr is overwritten here, so a
                            // successful body pass resets an earlier result.
                            dbr = SaveBodyListBillNo(p, modelbill.GetBillNoValue().ToString());
                            if (!dbr.Success)
                            {
                                throw new ModelDbException(dbr.Message);
                            }
                        }
                    }

                    if (modelbill.DbOperationType == DbOperationType.DbotUpd)
                    {
                        // listCmd is passed by reference, so the check may add to or replace the
                        // shared command list. On failure the loop stops, and the failing result
                        // is returned.
                        dbr = modelbill.CheckTimeMark(db, idbConn, idbTran, ref listCmd);
                        if (!dbr.Success) break;
                    }
                }
            }
            catch (Exception e)
            {
                dbr.Success = false;
                // A ModelDbException carries the readable reason, such as a missing bill number;
                // anything else gives its full text.
                if (!(e is ModelDbException)) dbr.Message = e.ToString();
                else dbr.Message = e.Message;
            }
            return dbr;
        }

        /// <summary>
        /// 保存单据头 子集之后，根据每个单据的情况决定是否作进一步的CRUD操作
        /// </summary>
        /// <returns></returns>
        protected override DBResult AfterSaveHandler(List<ModelObjectBase> dataList, Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;

            // Deduplicates by bill number, for example items numbered A, A, B lead to two handler
            // calls, for A and B.
            List<string> savedBillNos = new List<string>();

            try
            {
                foreach (ModelObjectBase modeldata in dataList)
                {
                    ModelObjectBill modelbill = (ModelObjectBill)modeldata;
                    string billno = modelbill.GetBillNoValue().ToString();
                    if (savedBillNos.Contains(billno))
                        continue;
                    else
                        savedBillNos.Add(billno);
                     /* 插入后修改逻辑 */
                    dbr = modelbill.AfterSaveHandler(db, idbConn, idbTran, ref listCmd);
                    
                    
                    // The failing result's message is kept: the catch only sets Success to false
                    // and replaces the message for other exception types.
                    if (!dbr.Success) throw new ModelDbException(dbr.Message);
                }
            }
            catch (Exception e)
            {
                dbr.Success = false;
                if (!(e is ModelDbException)) dbr.Message = e.ToString();
            }
            return dbr;
        }


        /// <summary>
        /// Walks one body list and stops at the first failure. An empty list returns success. With
        /// SaveBodyBillNo it recurses through every nesting level.
        /// </summary>
        private DBResult SaveBodyListBillNo(List<ModelObjectBase> moblist, string billNo)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            foreach (ModelObjectBase modeldata in moblist)
            {
                dbr = SaveBodyBillNo(modeldata, billNo);
                if (!dbr.Success) break;
            }
            return dbr;
        }

        /// <summary>
        /// 保存单据体之前，为保存设置单据号的属性值该方法递归调用
        /// </summary>
        /// <returns></returns>
        private DBResult SaveBodyBillNo(ModelObjectBase modeldata, string billNo)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;

            ModelObjectBill modelbill = (ModelObjectBill)modeldata;
            //首先判断如果是增加则取得单据号,并且设置主表单据号的属性
            if (modelbill.DbOperationType == DbOperationType.DbotIns) modelbill.SetPropertyValue(modelbill.GetBillNoFieldName(), billNo);
            //设置子表中的单据号
            if (modeldata.BodyList != null)
            {
                foreach (List<ModelObjectBase> p in modeldata.BodyList)
                {
                    // This method never sets failure itself; a failed cast throws instead and is
                    // caught in BeforeSaveHandler.
                    dbr = SaveBodyListBillNo(p, billNo);
                    if (!dbr.Success)
                    {
                        break;
                    }
                }
            }
            return dbr;
        }



        //取得新的单据号
        private string GetNewBillNo(Database db, string ywType)
        {
            string sBillNo = string.Empty;
            // Calls the stored procedure sSysGetBillNo with the bill type as input and reads back
            // an output of up to 20 characters. It runs on the Database's own connection, not on a
            // connection or transaction passed to the handlers.
            using (DbCommand cmd = db.GetStoredProcCommand("sSysGetBillNo"))
            {
                db.AddInParameter(cmd, "ps_BillType", DbType.String, ywType);       //业务类型
                db.AddOutParameter(cmd, "ps_BillNo", DbType.String, 20);            //单据号
                db.ExecuteNonQuery(cmd);
                //取出输出参数
                sBillNo = Convert.ToString(db.GetParameterValue(cmd, "ps_BillNo"));
            }
            return sBillNo;
        }
    }
}

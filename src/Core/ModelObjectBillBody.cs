/*
 * Base for bill detail rows, which return empty business-type and TimeMark field names, so
 * TimeMarkNext and CheckTimeMark do nothing and the procedure handlers look up the business type
 * under an empty name.
 */
using System;
using GarriFen.Comm;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarriFen.Core
{
    /// <summary>
    /// 单据表明细实体基类
    /// </summary>
    [Serializable]
    public abstract class ModelObjectBillBody : ModelObjectBill
    {
        #region ModelObjectBillBody构造器
        protected ModelObjectBillBody() { }
        #endregion

        #region ModelObjectBillBody公共方法
        /// <summary>
        /// 表明细所在的业务类型 为了公用表头部分业务处理,故重载
        /// </summary>
        /// <returns></returns>
        public override string GetYwTypeFieldName()
        {
            return string.Empty;
        }
        /// <summary>
        /// 表明细在这里控制时间戳字段为空,其实就是不用来做时间戳判断
        /// </summary>
        /// <returns></returns>
        public override string GetTimeMarkFieldName()
        {
            return string.Empty;
        }
        #endregion
    }
}

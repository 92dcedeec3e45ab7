/*
 * Base for bill headers, adding the login user fields that the procedure handlers send with each
 * call, a validated UI status, and a business type that defaults to "0", so header handlers run
 * their procedures unless the type is cleared.
 */
using System;
using System.Data;
using System.Linq;
using GarriFen.Comm;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarriFen.Core
{
    /// <summary>
    /// 单据表头实体基类
    /// </summary>
    [Serializable]
    public abstract class ModelObjectBillHead : ModelObjectBill
    {
        #region ModelObjectBillHead构造器
        protected ModelObjectBillHead() { }
        #endregion

        #region ModelObjectBillHead属性
        //原始用户ID
        public decimal LoginUserID { get; set; }
        //业务处理方法使用操作员编码
        public string LoginUserCode { get; set; }//业务处理方法使用操作员编码
        //用户名称
        public string LoginUserName { get; set; } //登录系统的用户名
        /// <summary>
        /// model 操作类型 默认是0 查询状态,可参考枚举UIStatus
        /// </summary>
        public string ModelUIStatus
        {
            get { return _modelUIStatus; }
            set
            {
                // Any other value, including null or a lowercase "i", throws, and the previous
                // status is kept.
                string[] uiStatusArray = new string[] { "0", "I", "E", "D" };
                // The value passes only if it equals one of "0", "I", "E", "D".
                if (!uiStatusArray.Contains(value))
                {
                    throw new Exception("ModelUIStatus的值不合法!");
                }
                _modelUIStatus = value;
            }
        }

        public string YwType
        {
            get { return _ywType; }
            set { _ywType = value; }
        }
        #endregion

        #region ModelObjectBillHead字段
        private string _modelUIStatus = "0";
        /// <summary>
        /// The default "0" is non-empty, so the procedure handlers do not skip a fresh header.
        /// </summary>
        private string _ywType = "0";
        #endregion
    }
}

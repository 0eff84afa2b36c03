using System;
using System.Data;
using Stubs;

namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 公用函数
    /// </summary>
    public class CommonFunction
    {
        /// <summary>
        /// 金额保留两位小数，四舍五入
        /// </summary>
        public static decimal MoneyDeci(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 单价保留四位小数，四舍五入
        /// </summary>
        public static decimal UnitPriceDeci(decimal value)
        {
            return Math.Round(value, 4, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 当前操作员是否拥有该权限
        /// </summary>
        public static bool Security(string right)
        {
            DataSet ds;
            if (!AppServer.Execute("Sys_UserQuery", Condition("UserCode", StaticVariable.OperationUserCode), out ds))
                return false;
            foreach (DataRow dr in ds.Tables["UserRight"].Rows)
                if (dr["RightCode"].ToString() == right)
                    return true;
            return false;
        }

        /// <summary>
        /// 由名称、值对组成服务器的条件表（Name、Value）
        /// </summary>
        internal static DataSet Condition(params string[] nameValues)
        {
            DataSet ds = new DataSet();
            DataTable dt = ds.Tables.Add("QueryCondition");
            dt.Columns.Add("Name");
            dt.Columns.Add("Value");
            for (int i = 0; i < nameValues.Length; i += 2)
                dt.Rows.Add(nameValues[i], nameValues[i + 1]);
            return ds;
        }
    }
}

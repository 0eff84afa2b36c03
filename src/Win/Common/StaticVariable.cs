using System;

namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 全局变量：提示标题与当前操作员（由启动程序设置）
    /// </summary>
    public class StaticVariable
    {
        public static string MessageBoxTitle = "系统提示";
        public static string OperationUserCode = "";
        public static string OperationUserName = "";

        /// <summary>
        /// 当前日期时间
        /// </summary>
        public static DateTime NewDateTime
        {
            get { return DateTime.Now; }
        }
    }
}

using System;
using System.Data;
using System.Windows.Forms;
using Stubs;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Ft
{
    public static class Program
    {
        /// <summary>
        /// 启动：CreditBill.exe 操作员编码
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Ft_CreditBill frm = Open(args.Length > 0 ? args[0] : "");
            if (frm != null)
                Application.Run(frm);
        }

        /// <summary>
        /// 以操作员登录（姓名取自应用服务器），打开新增状态的收款单
        /// </summary>
        public static Ft_CreditBill Open(string userCode)
        {
            DataSet ds;
            if (!AppServer.Execute("Sys_UserQuery", CommonFunction.Condition("UserCode", userCode), out ds))
            {
                MessageWindow.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString());
                return null;
            }
            StaticVariable.OperationUserCode = userCode;
            StaticVariable.OperationUserName = ds.Tables["User"].Rows[0]["UserName"].ToString();
            Ft_CreditBill frm = new Ft_CreditBill();
            frm.OperationState = (int)OperationStateStatus.AddNew;
            return frm;
        }
    }
}

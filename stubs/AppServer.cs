// Stand-in for the application server, which is another program and not here: an in-process
// replacement that keeps its data in an XML file (the setting CREDITBILL_DATA, else
// ServerData.xml beside the program), first filled from the seed ServerSeed.xml.
// Failures come back as a DataSet whose table "Exception" has a "Message" column.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Stubs
{
    public static class AppServer
    {
        private const string Main = "Ft_CreditMain", Detail = "Ft_CreditDsc", Key = "CreditMainID";

        /// <summary>Runs one operation on the server's data.</summary>
        public static bool Execute(string operationCode, DataSet input, out DataSet output)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string path = Environment.GetEnvironmentVariable("CREDITBILL_DATA") ?? Path.Combine(folder, "ServerData.xml");
            DataSet data = new DataSet("ServerData");
            data.ReadXml(File.Exists(path) ? path : Path.Combine(folder, "ServerSeed.xml"));
            output = new DataSet();
            string error = Run(operationCode, input, data, output);
            if (error == null)
            {
                data.WriteXml(path, XmlWriteMode.WriteSchema);
                return true;
            }
            output = new DataSet();
            DataTable dt = output.Tables.Add("Exception");
            dt.Columns.Add("Message");
            dt.Rows.Add(error);
            return false;
        }

        private static string Run(string code, DataSet input, DataSet data, DataSet output)
        {
            Dictionary<string, string> cond = new Dictionary<string, string>();
            if (input.Tables.Contains("QueryCondition"))
                foreach (DataRow dr in input.Tables["QueryCondition"].Rows)
                    cond[dr["Name"].ToString()] = dr["Value"].ToString();
            string id;
            if (input.Tables.Contains(Main))
                id = input.Tables[Main].Rows[0][Key].ToString();
            else
                cond.TryGetValue(Key, out id);
            DataRow bill = Rows(data, Main).FirstOrDefault(r => r[Key].ToString() == id);
            bool approved = bill != null && bill["Checker"].ToString() != "";
            switch (code)
            {
                case "Sys_UserQuery":
                    DataRow user = Rows(data, "User").FirstOrDefault(r => r["UserCode"].ToString() == cond["UserCode"]);
                    if (user == null)
                        return "操作员不存在！";
                    Copy(output, data.Tables["User"], new[] { user });
                    Copy(output, data.Tables["UserRight"], Rows(data, "UserRight").Where(r => r["UserCode"].ToString() == cond["UserCode"]));
                    return null;
                case "Sys_List":
                    output.Tables.Add(data.Tables[cond["Table"]].Copy());
                    return null;
                case "Sys_BillList":
                    DataTable list = output.Tables.Add("BillList");
                    list.Columns.Add("ID");
                    foreach (string bid in Rows(data, cond["Table"]).Select(r => r[cond["Key"]].ToString()).OrderBy(s => s, StringComparer.Ordinal))
                        list.Rows.Add(bid);
                    return null;
                case "Sys_GetBillIdCode":
                    bool peek = cond["Peek"] == "True";
                    string month = DateTime.Parse(cond["BillDate"]).ToString("yyyyMM");
                    DataTable result = output.Tables.Add("BillIdCode");
                    result.Columns.Add("ID");
                    result.Columns.Add("Code");
                    result.Rows.Add(cond["NumberCode"] + Next(data, "ID" + cond["NumberCode"], peek).ToString("D6"),
                        cond["Prefix"] + cond["CompanyID"] + "-" + month + "-" + Next(data, cond["CompanyID"] + "|" + cond["NumberCode"] + "|" + month, peek).ToString("D4"));
                    return null;
                case "Ft_Contract_List":
                    output.Tables.Add(data.Tables["Contract"].Copy());
                    return null;
                case "Ft_Credit_QueryOne":
                    if (bill == null)
                        return "单据不存在！";
                    Copy(output, bill.Table, new[] { bill });
                    Copy(output, data.Tables[Detail], Rows(data, Detail).Where(r => r[Key].ToString() == id));
                    return null;
                case "Ft_Credit_Insert":
                case "Ft_Credit_Update":
                    if (code == "Ft_Credit_Insert" && bill != null)
                        return "单据已存在！";
                    if (code == "Ft_Credit_Update" && bill == null)
                        return "单据不存在！";
                    if (approved)
                        return "单据已审核，不能修改！";
                    Remove(data, id);
                    data.Merge(input.Tables[Main], false, MissingSchemaAction.Add);
                    data.Merge(input.Tables[Detail], false, MissingSchemaAction.Add);
                    return null;
                case "Ft_Credit_Delete":
                    if (bill == null)
                        return "单据不存在！";
                    if (approved)
                        return "单据已审核，不能删除！";
                    Remove(data, id);
                    return null;
                case "Ft_Credit_Check":
                    if (bill == null)
                        return "单据不存在！";
                    if (approved)
                        return "单据已审核！";
                    bill["Checker"] = cond["Checker"];
                    bill["CheckerName"] = Rows(data, "User").Where(r => r["UserCode"].ToString() == cond["Checker"]).Select(r => r["UserName"]).FirstOrDefault();
                    bill["CheckDate"] = cond["CheckDate"];
                    return null;
                case "Ft_Credit_AbandonCheck":
                    if (bill == null)
                        return "单据不存在！";
                    if (!approved)
                        return "单据未审核！";
                    bill["Checker"] = bill["CheckerName"] = bill["CheckDate"] = "";
                    return null;
            }
            return "未知的操作：" + code;
        }

        private static IEnumerable<DataRow> Rows(DataSet data, string table)
        {
            return data.Tables.Contains(table) ? data.Tables[table].Rows.Cast<DataRow>() : new DataRow[0];
        }

        private static void Copy(DataSet output, DataTable table, IEnumerable<DataRow> rows)
        {
            DataTable dt = table.Clone();
            output.Tables.Add(dt);
            foreach (DataRow dr in rows)
                dt.ImportRow(dr);
        }

        private static void Remove(DataSet data, string id)
        {
            foreach (DataRow dr in Rows(data, Main).Concat(Rows(data, Detail)).Where(r => r[Key].ToString() == id).ToList())
                dr.Table.Rows.Remove(dr);
        }

        /// <summary>The next number of a counter, kept in the table BillCounter; peek leaves it as it is.</summary>
        private static int Next(DataSet data, string counter, bool peek)
        {
            DataTable dt = data.Tables["BillCounter"];
            if (dt == null)
            {
                dt = data.Tables.Add("BillCounter");
                dt.Columns.Add("Counter");
                dt.Columns.Add("Last", typeof(int));
            }
            DataRow dr = Rows(data, "BillCounter").FirstOrDefault(r => r["Counter"].ToString() == counter) ?? dt.Rows.Add(counter, 0);
            int next = (int)dr["Last"] + 1;
            if (!peek)
                dr["Last"] = next;
            return next;
        }
    }
}

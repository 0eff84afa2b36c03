using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
    /// <summary>
    /// 单据表头的文本输入框
    /// </summary>
    public class MyInputText : TextBox
    {
    }
}

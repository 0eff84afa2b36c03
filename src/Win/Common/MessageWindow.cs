using System.Windows.Forms;

namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 系统提示窗口
    /// </summary>
    public class MessageWindow
    {
        public static DialogResult Show(string text)
        {
            return Show(text, StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
    /// <summary>
    /// 单据表头的下拉列表，值为字段值，显示名称
    /// </summary>
    public class InputComboBox : ComboBox
    {
        public InputComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }
}

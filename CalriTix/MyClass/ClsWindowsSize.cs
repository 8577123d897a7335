/*
 * Replaces a control's font with one of the given point size, keeping the same font family and
 * style.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CalriTix.MyClass
{
    public sealed class ClsWindowsSize
    {
        /// <summary>
        /// コントロールのフォントサイズを変更する（子コントロールは親のフォントを引き継ぐ）
        /// </summary>
        public static void FontSizeChange(Control ctrl, float size)
        {
            ctrl.Font = new Font(ctrl.Font.FontFamily, size, ctrl.Font.Style);
        }
    }
}

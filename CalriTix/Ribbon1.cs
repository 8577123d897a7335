/*
 * Builds the add-in's ribbon buttons and keeps the admin menu button hidden. Each click on
 * Settings opens a new settings form without blocking.
 */
using Microsoft.Office.Tools.Ribbon;
using CalriTix.UserForms;

namespace CalriTix
{
    /// <summary>
    /// アドインのリボン：設定ボタンと管理メニュー（管理者モードまで非表示）
    /// </summary>
    public partial class Ribbon1
    {
        public RibbonButton button_Settings = new RibbonButton { Label = "設定" };
        public RibbonButton button_KanriMenu = new RibbonButton { Label = "管理メニュー", Visible = false };

        public Ribbon1()
        {
            // In this class, only the Settings button gets a click handler.
            this.button_Settings.Click += new RibbonControlEventHandler(this.button_Settings_Click);
        }

        private void button_Settings_Click(object sender, RibbonControlEventArgs e)
        {
            Form_Settings form = new Form_Settings();
            form.Show();
        }
    }
}

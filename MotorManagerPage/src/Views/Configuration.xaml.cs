/*
 * Loads the Configuration layout. Each time a LayComboBox drop-down opens, it refreshes that box's
 * items and layout, so the list shows the current item values.
 */
using LayUI.Wpf.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MotorManagerPage.Views
{
    /// <summary>
    /// Configuration.xaml 的交互逻辑
    /// </summary>
    public partial class Configuration : UserControl
    {
        public Configuration()
        {
            InitializeComponent();
        }

        private void LayComboBox_DropDownOpened(object sender, EventArgs e)
        {
            if (sender is LayComboBox comboBox)
            {
                comboBox.Items.Refresh();
                comboBox.UpdateLayout();
            }
        }
    }
}

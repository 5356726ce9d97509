/*
 * Loads the Upgrade control's XAML layout through InitializeComponent; the code-behind adds no
 * state or handlers.
 */
using Microsoft.Web.WebView2;
using System.Windows;
using System.Windows.Controls;
using Layui.Core;
using Layui.Core.AppHelper;
using LayUI.Wpf.Controls;
using System.Windows.Threading;


namespace MotorManagerPage.Views
{
    /// <summary>
    /// Upgrade.xaml 的交互逻辑
    /// </summary>
    public partial class Upgrade : UserControl
    {
       
        public Upgrade()
        {
            InitializeComponent();
        }
        

    }
}

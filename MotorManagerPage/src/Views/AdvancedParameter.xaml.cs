/*
 * Loads the AdvancedParameter control's XAML layout through InitializeComponent; there is no other
 * code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace MotorManagerPage.Views
{
    /// <summary>
    /// AdvancedParameter.xaml 的交互逻辑
    /// </summary>
    public partial class AdvancedParameter : UserControl
    {
        
        public AdvancedParameter()
        {
            InitializeComponent();
        }

      
    }
}

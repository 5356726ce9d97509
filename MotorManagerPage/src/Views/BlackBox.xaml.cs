/*
 * WPF user control whose constructor just loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace MotorManagerPage.Views
{
    public partial class BlackBox : UserControl
    {
        public BlackBox()
        {
            // Builds the child controls declared in the matching XAML markup.
            InitializeComponent();
        }
    }
}

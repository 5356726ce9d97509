/*
 * Code-behind for a user control that relays clicks on bordered waveform selectors to its view
 * model and swaps the zoom button's icon between two geometries taken from application resources.
 * A click on a Border toggles the RadioButton stored in its Tag, then passes that RadioButton's
 * own Tag as a string to the view model's waveform command. The icon swap looks up both geometries
 * again on every click.
 */
using LayUI.Wpf.Controls;
using MotorManagerPage.ViewModels;
using SciChart.Charting.ChartModifiers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MotorManagerPage.Views
{
    /// <summary>
    /// MultidynamicContrast.xaml 的交互逻辑
    /// </summary>
    public partial class MultidynamicContrast : UserControl
    {
        public MultidynamicContrast()
        {
            InitializeComponent();
        }
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border && border.Tag is RadioButton rb)
            {
                // The check state is flipped here rather than by the RadioButton itself, so a
                // second click on the same border unchecks it.
                rb.IsChecked = !rb.IsChecked;
                if (DataContext is MultidynamicContrastViewModel viewModel)
                {
                    // rb.Tag must be non-null, since ToString is called on it directly.
                    viewModel.WaveformCheckedCommand.Execute(rb.Tag.ToString());
                }
            }
        }

        private void cbAll_Click(object sender, RoutedEventArgs e)
        {
        }
        private void cb_Click(object sender, RoutedEventArgs e)
        {
        }

        private void rb1_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void rb_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            // 获取当前的Path数据
            var currentPath = ZoomButton.PathData;

            // 通过静态资源引用获取其他Path数据
            var pathData1 = GetResourceGeometry("SVGZoom"); // 确保这个是Geometry类型
            // The comparison below is by reference: if the current icon is the SVGZoom instance it
            // becomes SVGZoom2, and any other geometry becomes SVGZoom.
            var pathData2 = GetResourceGeometry("SVGZoom2"); // 确保这个是Geometry类型

            // 你可以动态修改ZoomButton的PathData
            // 根据需求进行判断，选择不同的Geometry
            ZoomButton.PathData = (currentPath == pathData1) ? pathData2 : pathData1;


        }

        //获取矢量图片
        private Geometry GetResourceGeometry(string key)
        {
            // Because of the as cast, this returns null when the key is absent or the resource is
            // not a Geometry.
            return Application.Current.Resources[key] as Geometry;
        }
        //设置图片
        private void SetPathData(string key)
        {
            ZoomButton.PathData = GetResourceGeometry(key);           
        }
    }
}

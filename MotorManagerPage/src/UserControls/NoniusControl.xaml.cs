/*
 * Shows two optional cursors on a horizontal scale from Minimum to Maximum, each drawn as a
 * draggable thumb on a canvas. A null cursor value hides its thumb. A non-null value is clamped to
 * the bounds rounded to one decimal, rounded to one decimal itself, and converted to a pixel
 * offset proportional to the canvas width. Drags and UpdateFromTextBoxes set a cursor value, whose
 * change callback runs UpdateCursorPositions and raises bubbling routed events when a cursor
 * becomes null or non-null; range changes run UpdateCursorPositions directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace MotorManagerPage.UserControls
{
    /// <summary>
    /// NoniusControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoniusControl : UserControl
    {
        /// <summary>
        /// Changing either bound re-clamps and repositions the cursors, as a cursor value change
        /// does.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(NoniusControl), new PropertyMetadata(0.0, OnRangeChanged));

        /// <summary>
        /// With the default Minimum of 0 and this default of 100, a fresh control maps cursor
        /// values 0 to 100 across the canvas width.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(NoniusControl), new PropertyMetadata(100.0, OnRangeChanged));

        /// <summary>
        /// Null means the cursor is hidden. The property binds two-way by default, so drag results
        /// flow back to a bound source without setting Mode in XAML.
        /// </summary>
        public static readonly DependencyProperty FirstCursorValueProperty =
            DependencyProperty.Register("FirstCursorValue", typeof(double?), typeof(NoniusControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCursorValueChanged));

        public static readonly DependencyProperty SecondCursorValueProperty =
            DependencyProperty.Register("SecondCursorValue", typeof(double?), typeof(NoniusControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCursorValueChanged));
        /// <summary>
        /// All six events bubble, so a parent element can handle them by routed event name.
        /// </summary>
        public static readonly RoutedEvent FirstCursorValueNullEvent = EventManager.RegisterRoutedEvent("FirstCursorValueNull", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NoniusControl));
        public static readonly RoutedEvent SecondCursorValueNullEvent = EventManager.RegisterRoutedEvent("SecondCursorValueNull", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NoniusControl));
        public static readonly RoutedEvent BothCursorValuesNullEvent = EventManager.RegisterRoutedEvent("BothCursorValuesNull", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NoniusControl));
        public static readonly RoutedEvent FirstCursorValueNonNullEvent = EventManager.RegisterRoutedEvent("FirstCursorValueNonNull", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NoniusControl));
        public static readonly RoutedEvent SecondCursorValueNonNullEvent = EventManager.RegisterRoutedEvent("SecondCursorValueNonNull", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NoniusControl));
        public static readonly RoutedEvent BothCursorValuesNoNullEvent = EventManager.RegisterRoutedEvent("BothCursorValuesNoNull", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NoniusControl));
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        public double? FirstCursorValue
        {
            get { return (double?)GetValue(FirstCursorValueProperty); }
            set { SetValue(FirstCursorValueProperty, value); }
        }

        public double? SecondCursorValue
        {
            get { return (double?)GetValue(SecondCursorValueProperty); }
            set { SetValue(SecondCursorValueProperty, value); }
        }
        public event RoutedEventHandler FirstCursorValueNull
        {
            add { AddHandler(FirstCursorValueNullEvent, value); }
            remove { RemoveHandler(FirstCursorValueNullEvent, value); }
        }

        public event RoutedEventHandler SecondCursorValueNull
        {
            add { AddHandler(SecondCursorValueNullEvent, value); }
            remove { RemoveHandler(SecondCursorValueNullEvent, value); }
        }

        public event RoutedEventHandler BothCursorValuesNull
        {
            add { AddHandler(BothCursorValuesNullEvent, value); }
            remove { RemoveHandler(BothCursorValuesNullEvent, value); }
        }

        public event RoutedEventHandler FirstCursorValueNonNull
        {
            add { AddHandler(FirstCursorValueNonNullEvent, value); }
            remove { RemoveHandler(FirstCursorValueNonNullEvent, value); }
        }

        public event RoutedEventHandler SecondCursorValueNonNull
        {
            add { AddHandler(SecondCursorValueNonNullEvent, value); }
            remove { RemoveHandler(SecondCursorValueNonNullEvent, value); }
        }

        public event RoutedEventHandler BothCursorValuesNoNull
        {
            add { AddHandler(BothCursorValuesNoNullEvent, value); }
            remove { RemoveHandler(BothCursorValuesNoNullEvent, value); }
        }
        /// <summary>
        /// Only repositions the thumbs. UpdateCursorPositions re-clamps each non-null cursor to the
        /// new bounds, and that assignment re-enters OnCursorValueChanged.
        /// </summary>
        static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NoniusControl)d;
            control.UpdateCursorPositions();
            control.InvalidateVisual();
        }
        /// <summary>
        /// UpdateCursorPositions runs first and may assign a clamped or rounded value, which
        /// re-enters this callback before the events below are raised. WPF calls it only when the
        /// value differs, so the nesting stops once rounding is stable. For example, null to 12.34
        /// becomes 12.3 in a nested call whose old value 12.34 raises no NonNull event; this outer
        /// call then raises FirstCursorValueNonNull.
        /// </summary>
        static void OnCursorValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NoniusControl)d;
            control.UpdateCursorPositions();

            if (e.Property == FirstCursorValueProperty)
            {
                // This callback only runs on a real change, so both events here mark transitions:
                // NonNull on null to a value, Null on a value to null. A value-to-value move
                // raises neither.
                if (e.OldValue == null && e.NewValue != null)
                {
                    var eventArgs = new RoutedEventArgs(FirstCursorValueNonNullEvent);
                    control.RaiseEvent(eventArgs);
                }
                if (e.NewValue == null)
                {
                    var eventArgs = new RoutedEventArgs(FirstCursorValueNullEvent);
                    control.RaiseEvent(eventArgs);
                }
            }

            if (e.Property == SecondCursorValueProperty)
            {
                if (e.OldValue == null && e.NewValue != null)
                {
                    var eventArgs = new RoutedEventArgs(SecondCursorValueNonNullEvent);
                    control.RaiseEvent(eventArgs);
                }
                if (e.NewValue == null)
                {
                    var eventArgs = new RoutedEventArgs(SecondCursorValueNullEvent);
                    control.RaiseEvent(eventArgs);
                }
            }

            // Reads the current values rather than e, so it fires on any change that leaves both
            // cursors null, in addition to the per-cursor Null event above.
            if (!control.FirstCursorValue.HasValue && !control.SecondCursorValue.HasValue)
            {
                var eventArgs = new RoutedEventArgs(BothCursorValuesNullEvent);
                control.RaiseEvent(eventArgs);
            }
        }
        public NoniusControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Positions depend on the ActualWidth of the canvas and thumbs, which are zero before
        /// layout, so they are computed again once the control is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateCursorPositions();
        }

        private void FirstCursorThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // A zero width would make the pixel-to-value ratio below divide by zero.
            if (cursorCanvas.ActualWidth == 0)
                return; // 如果Canvas未加载，直接返回

            double delta = e.HorizontalChange;
            // Converts the pixel drag into scale units: with Minimum 0, Maximum 100 and a 400 px
            // canvas, a 20 px drag adds 20/400*100 = 5. A null cursor starts from 0, not from
            // Minimum. With Minimum 10, the clamp below lifts any result under 10 up to 10.
            double newFirstCursorValue = FirstCursorValue.GetValueOrDefault() + (delta / cursorCanvas.ActualWidth) * (Maximum - Minimum);

            newFirstCursorValue = Math.Max(Minimum, Math.Min(Maximum, newFirstCursorValue));

            // The assignment triggers OnCursorValueChanged, which rounds the value to one decimal
            // and moves the thumb.
            FirstCursorValue = newFirstCursorValue;
        }

        private void SecondCursorThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (cursorCanvas.ActualWidth == 0)
                return; // 如果Canvas未加载，直接返回

            double delta = e.HorizontalChange;
            // Same mapping as the first cursor, applied to SecondCursorValue.
            double newSecondCursorValue = SecondCursorValue.GetValueOrDefault() + (delta / cursorCanvas.ActualWidth) * (Maximum - Minimum);

            newSecondCursorValue = Math.Max(Minimum, Math.Min(Maximum, newSecondCursorValue));

            SecondCursorValue = newSecondCursorValue;
        }

        private void UpdateCursorPositions()
        {
            // Skips all positioning while any named part is null.
            if (firstCursorThumb != null && secondCursorThumb != null && cursorCanvas != null)
            {
                if (FirstCursorValue != null)
                {
                    // Bounds are rounded to one decimal before comparing, so with Minimum 2.34 a
                    // value of 2.0 becomes 2.3. Each assignment here re-enters
                    // OnCursorValueChanged.
                    if (FirstCursorValue < Math.Round(Minimum, 1))
                        FirstCursorValue = (Math.Round(Minimum, 1));
                    if (FirstCursorValue > Math.Round(Maximum, 1))
                        FirstCursorValue = (Math.Round(Maximum, 1));
                    FirstCursorValue = Math.Round((double)FirstCursorValue, 1); // 保留一位小数
                    // Maps the value to a pixel x: with Minimum 0, Maximum 100 and a 400 px
                    // canvas, 25 lands at 100 px. Subtracting half the thumb width centres the
                    // thumb on that point.
                    double leftFirstCursor = ((double)FirstCursorValue - Minimum) / (Maximum - Minimum) * cursorCanvas.ActualWidth;
                    Canvas.SetLeft(firstCursorThumb, leftFirstCursor - firstCursorThumb.ActualWidth / 2);
                }
                else
                {
                    // A null cursor places the thumb its own width left of the canvas origin, so
                    // its right edge meets the canvas's left edge.
                    Canvas.SetLeft(firstCursorThumb, -firstCursorThumb.ActualWidth); // 隐藏拇指
                    firstCursorThumb.ToolTip = null; // 清除提示
                }

                if (SecondCursorValue != null)
                {
                    if (SecondCursorValue < Math.Round(Minimum, 1))
                        SecondCursorValue = Math.Round(Minimum, 1);
                    if (SecondCursorValue > Math.Round(Maximum, 1))
                        SecondCursorValue = Math.Round(Maximum, 1);
                    SecondCursorValue = Math.Round((double)SecondCursorValue, 1); // 保留一位小数
                    double leftSecondCursor = ((double)SecondCursorValue - Minimum) / (Maximum - Minimum) * cursorCanvas.ActualWidth;
                    Canvas.SetLeft(secondCursorThumb, leftSecondCursor - secondCursorThumb.ActualWidth / 2);
                }
                else
                {
                    Canvas.SetLeft(secondCursorThumb, -secondCursorThumb.ActualWidth); // 隐藏拇指
                }
            }
        }




        /// <summary>
        /// Only delegates to the base; the InvalidateVisual call in OnRangeChanged lands here.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
        /// <summary>
        /// Enter pushes the text box's current text to its bound source at once. Otherwise the
        /// TextBox.Text binding waits for its own trigger, which defaults to losing focus.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    var binding = textBox.GetBindingExpression(TextBox.TextProperty);
                    if (binding != null)
                    {
                        binding.UpdateSource();
                    }
                }
            }
        }
        /// <summary>
        /// Finds both cursor text boxes in the thumb templates by name and sets each cursor from
        /// its text, rounded to one decimal: "12.34" gives 12.3. Text that does not parse, or a
        /// text box that is not found, sets the cursor to null, hiding its thumb and raising its
        /// Null event if it had a value. Parsing follows the current culture's number format.
        /// </summary>
        public void UpdateFromTextBoxes()
        {
            var firstCursorTextBox = firstCursorThumb.Template.FindName("firstCursor", firstCursorThumb) as TextBox;
            var secondCursorTextBox = secondCursorThumb.Template.FindName("secondCursor", secondCursorThumb) as TextBox;

            if (firstCursorTextBox != null && double.TryParse(firstCursorTextBox.Text, out double firstCursorValue))
            {
                FirstCursorValue = Math.Round(firstCursorValue, 1); // 保留一位小数
            }
            else
            {
                FirstCursorValue = null;
            }

            if (secondCursorTextBox != null && double.TryParse(secondCursorTextBox.Text, out double secondCursorValue))
            {
                SecondCursorValue = Math.Round(secondCursorValue, 1); // 保留一位小数
            }
            else
            {
                SecondCursorValue = null;
            }
        }
    }
}

/*
 * Runs a bound command when Enter is pressed in the attached TextBox, passing the box's Tag text
 * joined to its content by "***". The KeyDown handler is added in OnAttached and removed in
 * OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace MotorManagerPage.Converters
{
    public class TextBoxEnterBehavior : Behavior<TextBox>
    {
        public ICommand EnterCommand
        {
            get => (ICommand)GetValue(EnterCommandProperty);
            set => SetValue(EnterCommandProperty, value);
        }

        public static readonly DependencyProperty EnterCommandProperty =
            DependencyProperty.Register(
                nameof(EnterCommand),
                typeof(ICommand),
                typeof(TextBoxEnterBehavior));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var textBox = sender as TextBox;
                // CanExecute is asked with the bare text, but Execute receives the joined string.
                // When CanExecute is false or the text is empty, the key event stays unhandled.
                if (EnterCommand?.CanExecute(textBox.Text) == true)
                {
                    if (textBox.Text?.Length > 0)
                    {
                        // Example: a Tag of "speed" and text "100" give "speed***100". A null Tag
                        // gives "***100".
                        string join = textBox.Tag?.ToString() + "***" + textBox.Text;
                        EnterCommand.Execute(join);
                        e.Handled = true;
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.KeyDown -= OnKeyDown;
        }
    }
}

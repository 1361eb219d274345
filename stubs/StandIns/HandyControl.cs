// Stand-in for HandyControl, which NuGet does not serve here: hc:Window and hc:NumericUpDown as
// plain WPF controls, only the members this program uses.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Data
{
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info) { Info = info; }
        public T Info { get; }
    }
}

namespace HandyControl.Controls
{
    public class Window : System.Windows.Window { }

    /// <summary>
    /// A text box holding a number: typing a number sets Value, setting Value shows it, and each
    /// change raises ValueChanged.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(NumericUpDown), new PropertyMetadata(0d, (d, e) =>
            {
                var box = (NumericUpDown)d;
                if (box.Parse() != (double)e.NewValue) box.Text = ((double)e.NewValue).ToString(CultureInfo.CurrentCulture);
                box.ValueChanged?.Invoke(box, new Data.FunctionEventArgs<double>((double)e.NewValue));
            }));

        public NumericUpDown()
        {
            Text = "0";
            TextChanged += (s, e) => Value = Parse() ?? Value;
        }

        double? Parse() => double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) ? value : null;

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public event EventHandler<Data.FunctionEventArgs<double>> ValueChanged;
    }
}

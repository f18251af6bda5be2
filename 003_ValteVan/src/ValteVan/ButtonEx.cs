/*
 * Defines a Button subclass whose default style is looked up by its own type, and adds a
 * MouseOverForeground brush property that such a style can bind to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace ValteVan
{
    public class ButtonEx : Button
           
    {
        static ButtonEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonEx), new FrameworkPropertyMetadata(typeof(ButtonEx)));
        }
        /// <summary>
        /// Registered with empty metadata, so the value stays null until a style or caller sets a
        /// brush.
        /// </summary>
        public static readonly DependencyProperty MouseOverForegroundProperty =
                        DependencyProperty.Register("MouseOverForeground", typeof(Brush), typeof(ButtonEx), new PropertyMetadata());


        public Brush MouseOverForeground
        {
            get { return (Brush)GetValue(MouseOverForegroundProperty); }
            set { SetValue(MouseOverForegroundProperty, value); }
        }
    }
}

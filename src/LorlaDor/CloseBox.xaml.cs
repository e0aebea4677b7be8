/*
 * User control with close and minimize buttons that re-raise their clicks as the OnCloseClicked
 * and OnMinimizeClicked events, leaving the action to the hosting window. ShowMinimizeButton is a
 * dependency property, hidden by default, so it can be set or bound from XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorlaDor
{
    /// <summary>
    /// Interaktionslogik für CloseBox.xaml
    /// </summary>
    public partial class CloseBox : UserControl
    {
        public static readonly DependencyProperty ShowMinimizeButtonProperty = DependencyProperty.Register(
            "ShowMinimizeButton", typeof(Visibility), typeof(CloseBox), new PropertyMetadata(Visibility.Hidden));

        public CloseBox()
        {
            InitializeComponent();
        }

        public event EventHandler OnCloseClicked;
        public event EventHandler OnMinimizeClicked;

        public Visibility ShowMinimizeButton {
            get { return (Visibility)GetValue(ShowMinimizeButtonProperty); }
            set { SetValue(ShowMinimizeButtonProperty, value); }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is raised when no handler is attached.
            if (OnCloseClicked != null)
                OnCloseClicked(this, EventArgs.Empty);
        }

        private void buttonMinimize_Click(object sender, RoutedEventArgs e)
        {
            // Sender is the control itself, not the inner button.
            if (OnMinimizeClicked != null)
                OnMinimizeClicked(this, EventArgs.Empty);
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
    }
}

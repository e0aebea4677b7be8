/*
 * Modal message window: Show builds one with the given text and blocks in ShowDialog until the
 * button closes it. Pressing the mouse on the window drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace LorlaDor
{
    /// <summary>
    /// Interaction logic for JMessageBox.xaml
    /// </summary>
    public partial class JMessageBox : JWindow
    {
        public JMessageBox(string text)
        {
            InitializeComponent();
            textContent.Text = text;

        }

        public static void  Show(string text)
        {
            var msgBox = new JMessageBox(text);
            msgBox.ShowDialog();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            JWPF.StartDragWindow(this, e);
        }

       

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

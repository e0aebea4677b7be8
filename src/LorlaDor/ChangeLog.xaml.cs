/*
 * Window that, during construction, fetches the change log text synchronously with a 5000 ms
 * timeout and shows it in a rich text box. When the request reported issues, it shows a
 * connection-failure message instead. The close button and the close box's second handler close
 * the window.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using JGeneral;
using JWebProtocols;

namespace LorlaDor
{
    /// <summary>
    /// Interaction logic for ChangeLog.xaml
    /// </summary>
    public partial class ChangeLog : JWindow
    {
        public ChangeLog()
        {
            InitializeComponent();
            
            var response=JHttp.GetPage(AppModel.StaticConfig.GET_CHANGELOG,5000);

            textLog.Document.Blocks.Clear();

            if (response.Success)
            {
                if (response.Value1.Contains("\n"))
                {
                    // Keeps only the text after the first newline, so the first line of the reply
                    // is not shown. A reply with no newline leaves the box empty.
                    response.Value1 = response.Value1.Split(new char[] { '\n' }, 2)[1];
                    textLog.Document.Blocks.Add(new Paragraph(new Run(response.Value1)));
                }
            }
            else
            {
                textLog.Document.Blocks.Add(new Paragraph(new Run(AppModel.StaticConfig.UnableConnectInfo)));
            }

            
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            JWPF.StartDragWindow(this,e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            
        }

        private void CloseBox_OnCloseClicked(object sender, System.EventArgs e)
        {
            
        }

        private void CloseBox_OnCloseClicked_1(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}

using System.Linq;

namespace LorlaDor
{
    //Thread start helper
    public class JThreading
    {
        //run from dispatching thread (effective for form changing variables)
        public static void StartSafeThread(JWindow window, System.Threading.ThreadStart start)
        {
            // Queues start on the window's UI thread and returns before it runs.
            window.Dispatcher.BeginInvoke(start);
        }
    }
}

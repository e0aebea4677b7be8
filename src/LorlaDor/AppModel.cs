namespace LorlaDor
{
    //models shared by the whole application
    public class AppModel
    {
        public static StateModel State = new StateModel();
        public static OptionsModel Options = new OptionsModel();
        public static StaticConfigModel StaticConfig = new StaticConfigModel();
        public static MainWindow mainWindow;

        //log to file when started with -debug
        public static bool debugMode = JWPF.HasArgument("-debug");
    }
}

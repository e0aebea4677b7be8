using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LorlaDor
{
    //WPF helpers
    public class JWPF
    {
        //drags a borderless window with the left mouse button
        public static void StartDragWindow(Window window, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                window.DragMove();
            }
        }

        //icon from a file built in as WPF Resource, e.g. "Resources/LorlaDor.ico"
        public static System.Drawing.Icon GetIconFromResource(string path)
        {
            var resource = Application.GetResourceStream(new Uri("pack://application:,,,/" + path));
            return new System.Drawing.Icon(resource.Stream);
        }

        //puts Skins/<skinName>.xaml into the window's resources, once
        public static void ApplySkin(Window window, string skinName)
        {
            var skinUri = new Uri("pack://application:,,,/Skins/" + skinName + ".xaml");
            var dictionaries = window.Resources.MergedDictionaries;
            if (dictionaries.Count == 1 && dictionaries[0].Source == skinUri)
            {
                return;
            }
            dictionaries.Clear();
            dictionaries.Add(new ResourceDictionary() { Source = skinUri });
        }

        public static bool HasArgument(string argument)
        {
            return Environment.GetCommandLineArgs().Contains(argument);
        }
    }
}

/*
 * Base window that restyles itself from the shared options on every render and copies a named
 * title text block into its Title on each activation. OnRender calls UpdateTheme, which picks a
 * skin name and background brush from the dark-theme and transparency flags. A flag change
 * therefore shows on the next render or when UpdateTheme is called directly.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace LorlaDor
{
    using System.Windows.Controls;
    using System.Windows.Interop;

    //Allows changing Skins by inheriting event based triggered methods
    public class JWindow: Window
    {
        public JWindow()
        {
            Activated += JWindow_Activated;
        }

        /// <summary>
        /// Without a textTitle element the Title is left as is; a failed cast or any other
        /// exception is swallowed, so activation never throws.
        /// </summary>
        private void JWindow_Activated(object sender, EventArgs e)
        {
            try
            {
                TextBlock titleText = (TextBlock)this.FindName("textTitle");
                if (titleText != null)
                {
                    Title = titleText.Text;
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            UpdateTheme();
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// The brush strings are ARGB hex: alpha e4 leaves the window partly see-through, ff makes
        /// it solid.
        /// </summary>
        public void UpdateTheme() {
            JWPF.ApplySkin(this, AppModel.Options.darkTheme ? "DarkSkin": "LightSkin");
 
            if (AppModel.Options.darkTheme)
            {
                if (AppModel.Options.transparencyEffect)
                    this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#e4000000");
                else
                    this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff000000");
            }
            else
            {
                if (AppModel.Options.transparencyEffect)
                    this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#e4f0f0f0");
                else
                    this.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#fff0f0f0");
            }
        }
        public IntPtr GetHWND() {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            return wih.Handle;
        }
    }
}

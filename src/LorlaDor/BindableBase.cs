using System;
using System.Linq;

namespace LorlaDor
{
    //automatically notifies WPF GUI when variable has changed.
    //the value can be change from a different thread.
    //properties with "Display" suffix are notified together with every changed property

    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Controls;

    /// <summary>
    /// Set writes a property by name through reflection. Notify also re-raises every property whose
    /// name ends in "Display".
    /// </summary>
    public class BindableBase : INotifyPropertyChanged
    {
        //Sets value of corresponding property by name and notifies observers.
        public void Set(string propertyName, object value, int sleepAfterSet_ms)
        {
            var type = this.GetType();
            // An unknown or misspelled name is ignored without error, but the sleep below still
            // runs.
            if (type.GetProperty(propertyName) != null)
            {
                type.GetProperty(propertyName).SetValue(this, value, null);
                Notify(propertyName);
            }

            if (sleepAfterSet_ms > 0)
            {
                // This blocks the calling thread. Pass 0 or less to skip it.
                System.Threading.Thread.Sleep(sleepAfterSet_ms);
            }
        }
        public void Set(string propertyName, object value)
        {
            Set(propertyName, value, 0);
        }
        public event PropertyChangedEventHandler PropertyChanged; 
        public void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                //automatically notify observers about "Display" suffixed variables
                foreach (var property in GetType().GetProperties())
                {
                   
                    // Every change re-raises all "Display" properties, so derived display text
                    // refreshes without needing its own setter.
                    if (property.Name.EndsWith("Display"))
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(property.Name));
                    }
                }
           
            }
            // This runs even when nobody subscribes to PropertyChanged.
            OnPropertyChange(propertyName);
        }

        //inherited method is invoked after every property value change
        public virtual void OnPropertyChange(string propertyName)
        {

        }
    }
}

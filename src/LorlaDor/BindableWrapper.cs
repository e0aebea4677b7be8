using System.ComponentModel;
using System.Dynamic;

namespace LorlaDor
{
    //binding source over a model: reads its properties by name, passes its PropertyChanged on
    //and writes through BindableBase.Set, so the model's OnPropertyChange runs
    public class BindableWrapper<T> : DynamicObject, INotifyPropertyChanged where T : BindableBase
    {
        public T model;

        public event PropertyChangedEventHandler PropertyChanged;

        public BindableWrapper(T model)
        {
            this.model = model;
            model.PropertyChanged += (sender, e) =>
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            };
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var property = typeof(T).GetProperty(binder.Name);
            result = property == null ? null : property.GetValue(model, null);
            return property != null;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            model.Set(binder.Name, value);
            return typeof(T).GetProperty(binder.Name) != null;
        }
    }
}

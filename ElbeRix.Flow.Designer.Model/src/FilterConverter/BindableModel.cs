using System.ComponentModel;

namespace ElbeRix.Flow.Designer.Model.FilterConverter
{
    /// <summary>
    /// A model shown in the property grid that tells the grid when one of its properties changed.
    /// </summary>
    public class BindableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged(PropertyChangedEventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }
    }
}

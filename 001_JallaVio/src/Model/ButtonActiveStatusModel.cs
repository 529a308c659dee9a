/*
 * Holds one enabled flag that bindings can observe. Every assignment raises PropertyChanged, even
 * when the value does not change.
 */
using System.ComponentModel;

namespace JallaVio.Model
{
    public class ButtonActiveStatusModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool isEnabled;
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }
    }
}

/*
 * Holds an info box's text and visibility for data binding, raising PropertyChanged with the
 * public property's name whenever either is set.
 */
namespace JallaVio.Model
{
    public class InfoboxMessageModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty, so a binding reads an empty string rather than null before the first set.
        /// </summary>
        string InfoboxMessage_
        {
            get;
            set;
        } = "";

        public string InfoboxMessage
        {
            get { return InfoboxMessage_; }
            // Raises the event on every assignment, even when the value is unchanged.
            set
            {
                InfoboxMessage_ = value;
                OnPropertyChanged("InfoboxMessage");
            }
        }

        /// <summary>
        /// Starts false until first set.
        /// </summary>
        bool InfoboxVisible_
        {
            get;
            set;
        }

        public bool InfoboxVisible
        {
            get { return InfoboxVisible_; }
            set
            {
                InfoboxVisible_ = value;
                OnPropertyChanged("InfoboxVisible");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // Skips raising when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

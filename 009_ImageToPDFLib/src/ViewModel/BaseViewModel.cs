/*
 * Provides view models with a shared PropertyChanged event and a protected helper that raises it
 * with a property name, so bound views can refresh.
 */
using System.ComponentModel;

namespace ImageToPDFLib.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {

        #region Interface-Implementation INotifyPropertyChanged Event Listener

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected Method for triggering the PropertyChanged event to be raised.
        /// </summary>
        protected void NotifyPropertyChanged(string info)
        {
            // Copying to a local before the null check keeps a handler removed on another thread
            // from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The name is passed on unchecked.
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}

using System.ComponentModel;
using System.Runtime.Serialization;

namespace SeldaDex._0.PublicInc
{
    [DataContract]
    public class PropertyChangedEx : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, updated without locks.
        /// </summary>
        private PropertyChangedEventHandler _p;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler _p2;

                PropertyChangedEventHandler _p3 = _p;
                // Compare-and-swap loop: retry until no other thread replaced the delegate between
                // reading and writing it.
                do
                {
                    _p2 = _p3;
                    PropertyChangedEventHandler _p4 = (PropertyChangedEventHandler)System.Delegate.Combine(_p2, value);
                    _p3 = System.Threading.Interlocked.CompareExchange(ref _p, _p4, _p2);
                } while (_p3 != _p2);
            }

            remove
            {
                PropertyChangedEventHandler _p2;

                PropertyChangedEventHandler _p3 = _p;
                do
                {
                    _p2 = _p3;
                    PropertyChangedEventHandler _p4 = (PropertyChangedEventHandler)System.Delegate.Remove(_p2, value);
                    _p3 = System.Threading.Interlocked.CompareExchange(ref _p, _p4, _p2);
                } while (_p3 != _p2);
            }
        }

        public NotifyPropertyChanged UINotifyPropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // Copied to a local so a concurrent unsubscribe cannot null it between the check and
            // the call.
            var handler = _p;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

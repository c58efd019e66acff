/*
 * Base class for change notification. Subscribers are kept in one delegate field that is updated
 * without locks. Each add or remove builds a new combined delegate from a snapshot and swaps it in
 * with CompareExchange. The swap is retried until no other thread changed the field in between.
 * Subclasses call NotifyPropertyChanged to raise the event with a property name.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SeldaDex._0.PublicInc
{
    [DataContract]
    public class PropertyChangedEx : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler comparand;

                PropertyChangedEventHandler current = _propertyChanged;
                do
                {
                    comparand = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Combine(comparand, value);
                    // The swap succeeds only if the field still holds the snapshot; otherwise the
                    // loop retries with the newer value.
                    current = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, updated, comparand);
                } while (current != comparand);
            }

            remove
            {
                PropertyChangedEventHandler comparand;

                PropertyChangedEventHandler current = _propertyChanged;
                do
                {
                    comparand = current;
                    // Removing a handler that is not subscribed returns the same delegate, so the
                    // loop ends after one swap with no change.
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)System.Delegate.Remove(comparand, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, updated, comparand);
                } while (current != comparand);
            }
        }

        public NotifyPropertyChanged UINotifyPropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // Copying the field to a local keeps a concurrent remove from nulling it between the
            // check and the call.
            var handler = _propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

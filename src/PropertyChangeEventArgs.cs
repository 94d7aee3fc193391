/*
 * Managed change notification: the property that was created, changed or deleted and the kind of
 * change, the same facts the COM event OnPropertyChanged hands out.
 */
using System;

namespace Lannetra.Components.PropertyStore
{
    public sealed class PropertyChangeEventArgs : EventArgs
    {
        public PropertyChangeEventArgs(IProperty property, EventType eventType)
        {
            Property = property;
            EventType = eventType;
        }

        public IProperty Property { get; private set; }
        public EventType EventType { get; private set; }
    }
}

/*
 * Modal dialog with a marquee bar that waits until a set of boolean properties are all false, then
 * closes itself with OK; Cancel closes it with Cancel. The properties come either as objects or as
 * names looked up in an open store. Change events are subscribed on load and removed on close, and
 * each event reruns the check on the UI thread. ShowDialog checks first and returns OK without
 * showing anything when the condition already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Lannetra.Components.PropertyStore
{
    public sealed partial class PropertyWaitDialog : Form
    {
        /// <summary>
        /// Only one source is used: when this array is set, the store name and property names are
        /// ignored.
        /// </summary>
        private readonly IProperty[] _properties;
        private readonly string _propertyStoreName;
        private readonly string[] _propertyNames;

        public PropertyWaitDialog(string title, string hint, string propertyStoreName, string[] propertyNames)
        {
            InitializeComponent();

            Text = title;
            labelHint.Text = hint;
            _propertyStoreName = propertyStoreName;
            _propertyNames = propertyNames;
        }

        public PropertyWaitDialog(string title, string hint, IProperty[] properties)
        {
            InitializeComponent();

            Text = title;
            labelHint.Text = hint;
            _properties = properties;
        }

        private void PropertyWaitDialog_Load(object sender, EventArgs e)
        {
            AddEventHandlers(true);
        }

        private void PropertyWaitDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            AddEventHandlers(false);
        }

        private void AddEventHandlers(bool advise)
        {
            var properties = _properties;
            if (properties != null)
            {
                foreach (var p in properties)
                {
                    if (advise)
                    {
                        p.PropertyChanged += OnPropertyChanged;
                    }
                    else
                    {
                        p.PropertyChanged -= OnPropertyChanged;
                    }
                }
            }
            else
            {
                var propertyStore = PropertyStoreFactory.GetInstance(_propertyStoreName);
                if (propertyStore != null)
                {
                    if (advise)
                    {
                        // In name mode the change event of the whole store is watched, so any
                        // property change triggers a recheck.
                        propertyStore.PropertyChanged += OnPropertyChanged;
                    }
                    else
                    {
                        propertyStore.PropertyChanged -= OnPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Events may arrive on another thread, so the check runs through Invoke on the dialog's
        /// thread before the form is touched.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangeEventArgs e)
        {
            Invoke(new Action(() =>
            {
                if (CheckProperties())
                {
                    AddEventHandlers(false);
                    CancelDialog(true);
                }
            }));
        }

        /// <summary>
        /// True only when every entry is non-null, valid, bool-typed and currently false; an empty
        /// list counts as true.
        /// </summary>
        private static bool CheckProperties(List<IProperty> properties)
        {
            return properties.TrueForAll(property =>
            {
                if (property != null && property.Valid)
                {
                    if (property.PropertyType == typeof(bool))
                    {
                        var value = property.GetValue();
                        if (value != null && value.PropertyType == typeof(bool))
                        {
                            return !(bool)value;
                        }
                    }
                }
                return false;
            });
        }

        private bool CheckProperties()
        {
            if (_properties != null)
            {
                return CheckProperties(_properties.ToList());
            }
            if (_propertyNames != null)
            {
                var propertyStore = PropertyStoreFactory.GetInstance(_propertyStoreName);
                if (propertyStore != null)
                {
                    // Names the store doesn't know are dropped, so if none of them resolve, the
                    // list is empty and the check passes.
                    return CheckProperties(_propertyNames.Aggregate(new List<IProperty>(), (list, name) =>
                    {
                        var property = propertyStore.GetProperty(name);
                        if (property != null)
                        {
                            list.Add(property);
                        }
                        return list;
                    }));
                }
            }
            // Without an open store the check fails and no handler is attached, so only Cancel
            // ends the dialog.
            return false;
        }

        private void CancelDialog(bool ok)
        {
            DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CancelDialog(false);
        }

        /// <summary>
        /// Hides Form.ShowDialog instead of overriding it, so the precheck runs only when the call
        /// goes through this type.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            if (CheckProperties())
            {
                return DialogResult.OK;
            }
            return base.ShowDialog();
        }
    }
}

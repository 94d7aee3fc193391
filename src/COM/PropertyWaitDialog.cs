/*
 * COM-creatable entry that shows the managed wait dialog modally and returns true only when it
 * ended with OK, meaning the watched flags were or became false.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore.COM
{
    [Guid("2DFD89B0-2A3A-44F9-A92F-FB5324CC8FAE"),
     ComVisible(true),
     ClassInterface(ClassInterfaceType.None),
     ComDefaultInterface(typeof(IPropertyWaitDialog)),
     ProgId("Lannetra.Components.PropertyStore.PropertyWaitDialog")]
    public sealed class PropertyWaitDialog : IPropertyWaitDialog
    {
        bool IPropertyWaitDialog.ShowWaitDialog(string title, string hint, string propertyStoreName, string[] propertyNames)
        {
            // The using block disposes the form after the modal call returns, whichever way it
            // closed.
            using (var waitDialog = new Lannetra.Components.PropertyStore.PropertyWaitDialog(title, hint, propertyStoreName, propertyNames))
            {
                return waitDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            }
        }

        bool IPropertyWaitDialog.ShowWaitDialog2(string title, string hint, IProperty[] properties)
        {
            // Each COM property object is cast with as to the managed property interface, so an
            // object lacking that interface becomes null in the array.
            var prop = Array.ConvertAll(properties, p => p as Lannetra.Components.PropertyStore.IProperty);

            using (var waitDialog = new Lannetra.Components.PropertyStore.PropertyWaitDialog(title, hint, prop))
            {
                return waitDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            }
        }
    }
}

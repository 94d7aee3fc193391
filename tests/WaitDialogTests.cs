/*
 * The wait dialog, managed and through its COM class: it returns OK at once when the watched flags
 * are false, closes with OK when another thread turns the last one false, and Cancel closes it.
 */
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Lannetra.Components.PropertyStore.Tests
{
    /// <summary>
    /// Tests PropertyWaitDialog, which watches bool properties until all are false, both directly
    /// and through COM.PropertyWaitDialog, which finds the properties by store name and property
    /// names. ShowDialog returns OK without ever showing the form when the flags are already false.
    /// It closes with OK once another thread clears the last flag, and its buttonCancel gives
    /// Cancel. ShowWaitDialog reports those OK outcomes as true.
    /// </summary>
    public class WaitDialogTests
    {
        [Fact]
        public void ReturnsOkWithoutShowingWhenFlagsAreFalse()
        {
            string name, folder;
            var store = PropertyStoreTests.OpenStore(out name, out folder);
            var first = store.CreateProperty("First", false);
            var second = store.CreateProperty("Second", false);

            using (var dialog = new PropertyWaitDialog("Wait", "hint", new[] { first, second }))
            {
                var shown = false;
                dialog.Shown += (sender, e) => shown = true;
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                // Shown never fires, so the dialog decides before the form appears.
                Assert.False(shown);
            }
            COM.IPropertyWaitDialog comDialog = new COM.PropertyWaitDialog();
            // The COM class finds the store by its name, so the store must still be open here.
            Assert.True(comDialog.ShowWaitDialog("Wait", "hint", name, new[] { "First", "Second" }));
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void ClosesWithOkWhenAnotherThreadClearsTheLastFlag()
        {
            string name, folder;
            var store = PropertyStoreTests.OpenStore(out name, out folder);
            var first = store.CreateProperty("First", true);
            var second = store.CreateProperty("Second", true);

            using (var dialog = new PropertyWaitDialog("Wait", "hint", new[] { first, second }))
            {
                // The worker starts only once the form is up, so its changes arrive while the
                // dialog is waiting.
                dialog.Shown += (sender, e) => new Thread(() =>
                {
                    first.SetValue(null, false);
                    Thread.Sleep(200);
                    // With only the first flag cleared, the dialog must still be open.
                    Assert.True(dialog.Visible);
                    second.SetValue(null, false);
                }).Start();
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }

            // Only First is set back to true; Second stays false from before.
            first.SetValue(null, true);
            new Thread(() =>
            {
                // The COM dialog's form is not reachable from here, so the thread polls
                // Application.OpenForms until a form is open, then waits before clearing the flag.
                while (Application.OpenForms.Count == 0)
                {
                    Thread.Sleep(50);
                }
                Thread.Sleep(200);
                first.SetValue(null, false);
            }).Start();
            COM.IPropertyWaitDialog comDialog = new COM.PropertyWaitDialog();
            Assert.True(comDialog.ShowWaitDialog("Wait", "hint", name, new[] { "First", "Second" }));
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void CancelButtonClosesWithCancel()
        {
            string name, folder;
            var store = PropertyStoreTests.OpenStore(out name, out folder);
            var busy = store.CreateProperty("Busy", true);

            using (var dialog = new PropertyWaitDialog("Wait", "hint", new[] { busy }))
            {
                // BeginInvoke queues the click on the dialog's message loop so it runs after Shown
                // returns, and Find searches child controls recursively for buttonCancel.
                dialog.Shown += (sender, e) => dialog.BeginInvoke(new MethodInvoker(() =>
                    ((Button)dialog.Controls.Find("buttonCancel", true)[0]).PerformClick()));
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            }
            PropertyStoreFactory.CloseInstance(name);
        }
    }
}

/*
 * The critical-action list, kept in the store CriticalActionList of a temporary folder: register,
 * query and end an action, its expiry after the timeout, the refusals, and the argument checks of
 * both register forms.
 */
using System;
using Lannetra.Components.PropertyStore.Implementation;
using Xunit;
using PropertyStore.Interfaces.COM;

namespace Lannetra.Components.PropertyStore.Tests
{
    /// <summary>
    /// Checks CriticalActionList against a fresh temporary folder per test: registering, finding
    /// and ending a named action, refusal when the store holds a ConcurrentMigration flag, and the
    /// argument checks of both register forms. The list keeps its state in the store named
    /// CriticalActionList inside the given folder. The tests open that store through
    /// PropertyStoreFactory directly to inspect or seed it, and close it again before the list is
    /// used.
    /// </summary>
    public class CriticalActionListTests
    {
        [Fact]
        public void ActionIsRegisteredOnceQueriedAndEnded()
        {
            var folder = PropertyStoreTests.NewFolder();
            var list = new CriticalActionList();

            Assert.False(list.IsAnyCriticalActionRegistered(folder));
            // The second form takes the timeout as whole minutes, so 30 should give a deadline
            // about 30 minutes ahead, which is checked below.
            Assert.Equal(CriticalActionRegistrationResult.ActionRegisteredSuccessful, list.TryRegisterCriticalAction2(folder, "backup", 30));
            Assert.True(list.IsAnyCriticalActionRegistered(folder));
            // The list leaves its store closed after a call, so CreateInstance below can open the
            // same name without being refused as a duplicate.
            Assert.Null(PropertyStoreFactory.GetInstance("CriticalActionList"));
            // Expired on the value stored at path backup under property CriticalActions is the
            // action's deadline.
            var expires = PropertyStoreFactory.CreateInstance("CriticalActionList", folder).GetProperty("CriticalActions").GetValue("backup").Expired;
            PropertyStoreFactory.CloseInstance("CriticalActionList");
            // The range is a minute wide because UtcNow is read after registering: registered at
            // T, deadline T+30, checked at T+d, so T+d+29 <= T+30 <= T+d+30 holds while d stays
            // under a minute.
            Assert.InRange(expires.Value, DateTime.UtcNow.AddMinutes(29), DateTime.UtcNow.AddMinutes(30));
            // A second list object sees the action, so registration lives in the folder's store,
            // not in the object.
            Assert.True(new CriticalActionList().IsAnyCriticalActionRegistered(folder));
            // The same identifier is refused even through the TimeSpan form with a different
            // timeout.
            Assert.Equal(CriticalActionRegistrationResult.ActionAlreadyRegistered, list.TryRegisterCriticalAction(folder, "backup", TimeSpan.FromHours(1)));

            list.EndCriticalAction(folder, "backup");
            Assert.False(new CriticalActionList().IsAnyCriticalActionRegistered(folder));
        }

        [Fact]
        public void ConcurrentMigrationRefusesRegistration()
        {
            var folder = PropertyStoreTests.NewFolder();
            // A true ConcurrentMigration flag in the store makes the list answer
            // ConcurrentBackupInProcess and register nothing.
            PropertyStoreFactory.CreateInstance("CriticalActionList", folder).CreateProperty("ConcurrentMigration", true);
            PropertyStoreFactory.CloseInstance("CriticalActionList");

            var list = new CriticalActionList();
            Assert.Equal(CriticalActionRegistrationResult.ConcurrentBackupInProcess, list.TryRegisterCriticalAction2(folder, "backup", 30));
            Assert.False(list.IsAnyCriticalActionRegistered(folder));
        }

        [Fact]
        public void EmptyIdentifierAndTimeoutOutOfRangeThrow()
        {
            var folder = PropertyStoreTests.NewFolder();
            var list = new CriticalActionList();

            // Blank and whitespace-only identifiers throw ArgumentNullException, not
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => list.TryRegisterCriticalAction(folder, " ", TimeSpan.FromHours(1)));
            Assert.Throws<ArgumentNullException>(() => list.TryRegisterCriticalAction2(folder, "", 60));
            // Timeouts run from 15 minutes to 12 hours inclusive in both forms: one minute beyond
            // either end throws, while 15 itself registers.
            Assert.Throws<ArgumentOutOfRangeException>(() => list.TryRegisterCriticalAction(folder, "backup", TimeSpan.FromMinutes(14)));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.TryRegisterCriticalAction(folder, "backup", TimeSpan.FromHours(12).Add(TimeSpan.FromMinutes(1))));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.TryRegisterCriticalAction2(folder, "backup", 14));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.TryRegisterCriticalAction2(folder, "backup", 12 * 60 + 1));
            Assert.Equal(CriticalActionRegistrationResult.ActionRegisteredSuccessful, list.TryRegisterCriticalAction2(folder, "backup", 15));
        }
    }
}

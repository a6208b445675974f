/*
 * Tests the performance tracker, which times named runs and stores them as PerformanceLog rows,
 * and the module tracker, which counts module starts in the machine settings.
 */
using System;
using System.Linq;
using System.Threading;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class TrackerTests
    {
        [Fact]
        public void PerformanceTrackerLogsTimedRunsAndAveragesTheLastTen()
        {
            using (var data = new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                var tracker = DataProviderContainer.Resolve<IPerformanceTracker>();
                tracker.Start("Import");
                Thread.Sleep(30);
                tracker.Stop("Import", false);
                // A stop without a start records nothing.
                tracker.Stop("Export", false);
                // Writes the recorded run into the unit of work; the single log found next shows
                // that the stop without a start added nothing.
                tracker.Save(uow);
                var log = uow.GetRepository<PerformanceLog>().GetAll().Single();
                Assert.Equal("Import", log.Key);
                // The stored value must be at least 30 after the 30 ms sleep.
                Assert.InRange(log.Seconds.Value, 30m, 10000m);

                uow.GetRepository<PerformanceLog>().Delete(log);
                // Eleven runs, the oldest the slowest: it counts for Max but not for the average.
                for (int i = 0; i < 11; i++)
                {
                    // Datum grows by one minute per run, so i = 10, with 1000, is the newest and i
                    // = 0, with 5000, the oldest.
                    uow.GetRepository<PerformanceLog>().Add(new PerformanceLog { Key = "Import", Datum = DateTime.Today.AddMinutes(i), Seconds = i == 0 ? 5000 : i * 100 });
                }
                uow.Save();
                // The newest ten runs are 100 to 1000, which average 550; a key with no logs gives
                // 0.
                Assert.Equal(550m, tracker.GetAverageFromLast10Calls("Import", uow));
                Assert.Equal(0m, tracker.GetAverageFromLast10Calls("Export", uow));
                // Last is the newest run, while Min and Max span all eleven runs; each value is
                // padded to six digits.
                Assert.Equal("Import=Last:001000 Average:000550 Min:000100 Max:005000", tracker.GetPerformanceInfo(uow));
            }
        }

        [Fact]
        public void ModuleCountsAsUsedFromTheSecondStart()
        {
            using (var data = new TestData())
            {
                // Clears the stored count so that the test starts from nothing.
                Config.RemoveProperty(Config.Scope.Machine, "ModuleTracker", "ModuleStart_Altersvorsorge");
                ModuleTracker.IncreaseModuleStart(TrackType.Altersvorsorge);
                Assert.False(ModuleTracker.ModuleIsUsed(TrackType.Altersvorsorge));
                ModuleTracker.IncreaseModuleStart(TrackType.Altersvorsorge);
                Assert.True(ModuleTracker.ModuleIsUsed(TrackType.Altersvorsorge));
                Assert.Equal(2, Config.GetIntProperty("ModuleTracker", "ModuleStart_Altersvorsorge", 0));
            }
        }
    }
}

/*
 * Tests that Configure_Settings values outlive the instance that set them, so a later instance
 * reads what an earlier one wrote. Instances built with 0 and 1 keep separate values such as
 * DEVICE. RevertToDef resets values for later instances as well. GetSettingsInfo lists only the
 * settings its argument selects. The constructor and Dispose delete the settings file, so each
 * test starts from the defaults.
 */
using System;
using System.IO;
using Database;
using Xunit;

namespace Security.Tests
{
    // The settings store as the HomeViews use it: each view builds a new Configure_Settings and
    // expects the last values back. All tests share one settings file, so they stay in this class.
    public class SettingsTests : IDisposable
    {
        private readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configure_Settings.txt");

        /// <summary>
        /// xUnit builds a new instance of this class for each test, so this delete runs before
        /// every test.
        /// </summary>
        public SettingsTests()
        {
            File.Delete(path);
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void NextInstanceReadsTheLastValues()
        {
            Configure_Settings first = new Configure_Settings(0u);
            first.Repeat_Times = 7;
            first.TE_VERSION = "TE 2.1";
            new Configure_Settings(1).OneXmax_ksv = 12;

            Configure_Settings next = new Configure_Settings(0);
            Assert.Equal(7u, next.Repeat_Times);
            Assert.Equal("TE 2.1", next.TE_VERSION);
            Assert.Equal(12u, next.OneXmax_ksv);
        }

        [Fact]
        public void EachProductLineKeepsItsOwnDevice()
        {
            new Configure_Settings(1).DEVICE = 1;
            new Configure_Settings(0).DEVICE = 2;

            // Neither write overwrites the other: the 0 instance reads 2 and the 1 instance reads
            // 1.
            Assert.Equal(2u, new Configure_Settings(0).DEVICE);
            Assert.Equal(1u, new Configure_Settings(1).DEVICE);
        }

        [Fact]
        public void RevertToDefRestoresTheDefaults()
        {
            Configure_Settings fresh = new Configure_Settings(0);
            // The default is read from a fresh instance, so the test does not depend on its value.
            // After adding 5 and calling RevertToDef, both this instance and a new one read it
            // again.
            uint timerCount = fresh.TimerCount;
            fresh.TimerCount = timerCount + 5;
            fresh.RevertToDef();

            Assert.Equal(timerCount, fresh.TimerCount);
            Assert.Equal(timerCount, new Configure_Settings(0).TimerCount);
            Assert.True(new Configure_Settings(0).IsGenerateReport());
        }

        [Fact]
        public void SettingsInfoListsTheCallersSettingsWithTheirValues()
        {
            Configure_Settings settings = new Configure_Settings(0);
            settings.time_out = 1234;
            settings.HPD_time = 77;
            new Configure_Settings(1).OneXHPD_time = 55;

            // Argument 2 leaves out HPD_time, argument 1 includes it, and argument 3 includes
            // TE_3C19_CASCADE_DEPTH.
            string receiver = settings.GetSettingsInfo(2);
            Assert.Contains("time_out = 1234", receiver);
            Assert.DoesNotContain("HPD_time", receiver);
            Assert.Contains("HPD_time = 77", settings.GetSettingsInfo(1));
            Assert.Contains("TE_3C19_CASCADE_DEPTH", settings.GetSettingsInfo(3));
            string oneX = new Configure_Settings(1).GetSettingsInfo(1);
            Assert.Contains("OneXHPD_time = 55", oneX);
            Assert.DoesNotContain("HPD_time = 77", oneX);
            // The modules pass the text to string.Format as part of the format string.
            string.Format(receiver + oneX + "{0}", 1);
        }
    }
}

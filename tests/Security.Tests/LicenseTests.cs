/*
 * Checks that ValidateTestLicense refuses, by returning 0, when the licence file is missing, when
 * the serial is empty or different, or when the file's content fails the check.
 */
using System;
using System.IO;
using General.Security;
using Xunit;

namespace Security.Tests
{
    // The licence check as App calls it: ValidateTestLicense("License", serial, firstPair).
    public class LicenseTests : IDisposable
    {
        private readonly string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License");

        /// <summary>
        /// File.Delete does not throw for a missing file, so this also runs cleanly after the
        /// missing-licence test.
        /// </summary>
        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void RefusesMissingLicence()
        {
            // Removes any file a previous test left behind.
            File.Delete(path);
            Assert.Equal(0u, LicenseAuthorization.ValidateTestLicense("License", "22034", true));
        }

        [Fact]
        public void RefusesEmptySerialOtherSerialAndAlteredLicence()
        {
            File.WriteAllLines(path, new[] { "22034", "60CECE80", Convert.ToBase64String(new byte[256]) });
            Assert.Equal(0u, LicenseAuthorization.ValidateTestLicense("License", "", false));
            Assert.Equal(0u, LicenseAuthorization.ValidateTestLicense("License", "007", true));
            Assert.Equal(0u, LicenseAuthorization.ValidateTestLicense("License", "22034", true));
        }
    }
}

namespace General.Security
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Checks the test licence that the maker issues for one pair of boards. The licence file holds three
    /// lines: the board serial, the granted permission bits (hex) and the maker's RSA signature (base64,
    /// SHA-256) over the first two lines.
    /// </summary>
    public static class LicenseAuthorization
    {
        // The maker's public key (RSA key XML). This source leaves it empty; a release build gets the maker's.
        private const string MakerPublicKey = "";

        /// <summary>
        /// Returns the permission bits that a valid licence grants the board serial, 0 otherwise.
        /// </summary>
        /// <param name="licence">the licence file, beside the program</param>
        /// <param name="serial">the serial of the board pair</param>
        /// <param name="firstPair">true for the serial of boards 0 and 1, false for boards 2 and 3</param>
        public static uint ValidateTestLicense(string licence, string serial, bool firstPair)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, licence);
            if (serial == "" || MakerPublicKey == "" || !File.Exists(path))
                return 0;
            try
            {
                string[] lines = File.ReadAllLines(path);
                if (lines.Length < 3 || lines[0].Trim() != serial)
                    return 0;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(MakerPublicKey);
                    byte[] signed = Encoding.UTF8.GetBytes(lines[0].Trim() + "\n" + lines[1].Trim());
                    if (!rsa.VerifyData(signed, "SHA256", Convert.FromBase64String(lines[2].Trim())))
                        return 0;
                }
                return Convert.ToUInt32(lines[1].Trim(), 16);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}

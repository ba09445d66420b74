/*
 * Converts between day counts, AccessDuration values and TimeSpans, and decides whether a feature
 * is granted by scanning the stored access response files. IsUserAccessPermitted walks the files
 * in AccessStorage.AccessResponseFilesPath and decodes each through CheckAccessRequestResponseFile
 * without the crypto path. The crypto path needs the instrument serial number, which
 * GetSerialNumber derives from the machine's host name. No state is kept between calls.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Security;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Access
{
    public static class AccessHelpers
    {
        public const int TIMEOUT_USERMOD_ms = 2000;

        /// <summary>
        /// Extension method to convert days to an AccessDuration
        /// </summary>
        /// <param name="days"></param>
        /// <returns></returns>
        public static AccessDuration AsAccessDuration(this Double days)
        {
            // Any value of a year or more maps to Indefinite before truncation, so 400.0 gives
            // Indefinite rather than Unknown.
            if (days >= 365)
                return AccessDuration.Indefinite;

            // The cast truncates, so 7.9 becomes 7 and maps to OneWeek; counts with no case, such
            // as 4, 10, 0 or negatives, give Unknown.
            switch ((int)days)
            {
                case 1:
                    return AccessDuration.OneDay;
                case 2:
                    return AccessDuration.TwoDays;
                case 3:
                    return AccessDuration.ThreeDays;
                case 5:
                    return AccessDuration.FiveDays;
                case 7:
                    return AccessDuration.OneWeek;
                case 14:
                    return AccessDuration.TwoWeeks;
                case 21:
                    return AccessDuration.ThreeWeeks;
                default:
                    return AccessDuration.Unknown;
            }
        }

        /// <summary>
        /// Extension method to convert an AccessDuration to a TimeSpan
        /// </summary>
        /// <param name="accessDuration"></param>
        /// <returns></returns>
        public static TimeSpan AsTimeSpan(this AccessDuration accessDuration)
        {
            // Indefinite maps to TimeSpan.MaxValue, which makes DateTime.Add throw
            // ArgumentOutOfRangeException; Unknown or any unlisted value throws
            // NotSupportedException.
            switch (accessDuration)
            {
                case AccessDuration.OneDay:
                    return TimeSpan.FromDays(1);
                case AccessDuration.TwoDays:
                    return TimeSpan.FromDays(2);
                case AccessDuration.ThreeDays:
                    return TimeSpan.FromDays(3);
                case AccessDuration.FiveDays:
                    return TimeSpan.FromDays(5);
                case AccessDuration.OneWeek:
                    return TimeSpan.FromDays(7);
                case AccessDuration.TwoWeeks:
                    return TimeSpan.FromDays(14);
                case AccessDuration.ThreeWeeks:
                    return TimeSpan.FromDays(21);
                case AccessDuration.Indefinite:
                    return TimeSpan.MaxValue;
                default:
                    throw new NotSupportedException($"The access duration {accessDuration} is not supported");   //Software Error
            }
        }

        /// <summary> Method to check an access request response file.</summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal static AccessResponse CheckAccessRequestResponseFile(string filePath, bool useCryptoSecurity)
        {
            using (StreamReader sr = new StreamReader(filePath))
            {
                if (useCryptoSecurity)
                {
                    // This branch needs the serial number, so it throws IOException on a host
                    // whose name lacks the expected prefix.
                    return AccessResponse.Decode(GetSerialNumber(), sr.BaseStream);
                }
                else
                {
                    return AccessResponse.DecodeBase64(sr.BaseStream);
                }
            }
        }

        /// <summary> Get the serial number of the instrument.</summary>
        /// <returns></returns>
        private static uint GetSerialNumber()
        {
            // The serial number is the last six characters of the host name read as hexadecimal: a
            // prefixed host name ending in 01a2b3 yields 0x01A2B3, which is 107187.
            var hostName = Dns.GetHostName();

            if (!string.IsNullOrWhiteSpace(hostName) && hostName.StartsWith("norvolor-", StringComparison.OrdinalIgnoreCase) && hostName.Length >= 6)
            {
                // Convert.ToUInt32 with base 16 throws FormatException if these six characters are
                // not hex digits; only the prefix is checked beforehand.
                return Convert.ToUInt32(hostName.Substring(hostName.Length - 6, 6), 16);
            }

            throw new IOException("Unable to establish serial number.");
        }

        /// <summary>
        /// Checks if a specific Access Feature has been granted to an end user.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        internal static bool IsUserAccessPermitted(AccessFeature requiredFeature)
        {
            //Only one feature may be requested
            if (BitOperationHelpers.SetBitCount((uint)requiredFeature) > 1)
                return false;

            //If access response folder doesn't exist then access is not granted
            if (!Directory.Exists(AccessStorage.AccessResponseFilesPath))
                return false;

            foreach (var accessResponseFile in Directory.EnumerateFiles(AccessStorage.AccessResponseFilesPath))
            {
                // Any exception from reading, decoding or parsing the file name is swallowed by
                // the catch, so one bad file does not stop the scan.
                try
                {
                    var accessResponse = CheckAccessRequestResponseFile(accessResponseFile, false); //Checking the signature is already performed on receiving the file

                    // The file name must start with an integer before its first underscore, as in
                    // 7_x; otherwise Convert throws and the file is skipped even if it grants the
                    // feature.
                    int accessDurationInDays = Convert.ToInt32(Path.GetFileName(accessResponseFile).Split(new char[] { '_' }).First());

                    // HasFlag is true when every bit of requiredFeature is set in GrantedFeatures.
                    // A zero feature passes the single-bit check, and HasFlag(0) is true for any
                    // value, so the first decodable file then grants it.
                    if (accessResponse.GrantedFeatures.HasFlag(requiredFeature))
                    {
                        return true;
                    }
                }
                catch
                {
                    //File format issue !!!!
                }
            }
            // Reached when the folder is empty or no file both decodes and grants the feature.
            return false;
        }
    }
}

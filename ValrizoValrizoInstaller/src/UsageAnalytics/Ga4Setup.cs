/*
 * Sets up GA4 usage reporting for the installer. Constructing an instance reads or creates a
 * per-user ID in the registry, records platform and installer details in static fields, and
 * creates the shared Ga4EventsLogger. Events are queued with AddEvent and go out only when
 * SendData runs. All state is static, so each new instance replaces the logger that every instance
 * uses.
 */
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Valrizo.ValrizoInstaller.UsageAnalytics
{
    public class Ga4Setup
    {
        private const string GA4_MeasurementId = "YOUR_GA4_MEASUREMENT_ID";
        private const string GA4_ApiSecret = "YOUR_GA4_API_SECRET";

        private static Ga4EventsLogger _ga4EventsLogger;
        /// <summary>
        /// Read from the registry, so the same ID is reported across runs for the same Windows
        /// user.
        /// </summary>
        private static string Ga4UserId { get; set; }

        // Platform, Version, Name and Version of the application
        private static string _platformName;
        private static string _platformVersion;
        private static string _applicationName;
        private static string _applicationVersion;

        public Ga4Setup()
        {
            SetupGa4();
            _ga4EventsLogger = new Ga4EventsLogger(GA4_MeasurementId, GA4_ApiSecret, Ga4UserId);
        }

        private static void SetupGa4()
        {
            Ga4UserId = GetGa4UserId();
            _platformName = $"{Environment.OSVersion.Platform}";
            _platformVersion = $"{Environment.OSVersion.Version}";
            _applicationName = "ValrizoInstaller";

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            _applicationVersion = $"{version.Major}.{version.Minor}";
        }

        public void SendEventToGa(string eventName, int status)
        {
            // Exceptions are swallowed, so a reporting failure never interrupts the installer. A
            // null logger makes the call do nothing.
            try
            {
                _ga4EventsLogger?.AddEvent(eventName, _platformName, _platformVersion, _applicationName, _applicationVersion, status);
            } catch { }
        }

        /// <summary>
        /// Same as SendEventToGa, but reports the given application name and version instead of
        /// this installer's.
        /// </summary>
        public void SendInstallationEventToGA(string eventName, string applicationName, string applicationVersion, int status)
        {
            try
            {
                _ga4EventsLogger?.AddEvent(eventName, _platformName, _platformVersion, applicationName, applicationVersion, status);
            } catch { }
        }

        public static void SendData()
        {
            _ga4EventsLogger?.Send();
        }

        /// <summary>
        /// The region goes with every event sent after this call.
        /// </summary>
        public void SetRegion(string region)
        {
            _ga4EventsLogger.Region = region;
        }

        /// <summary>
        /// Sends what is still queued, so that the installation report that follows goes as a batch
        /// of its own.
        /// </summary>
        public void AdjustGAForInstallationReport()
        {
            SendData();
        }


        // 
        // Private helper functions
        //
        private static string GetGa4UserId()
        {
            // Opened writable under HKEY_CURRENT_USER and created if it is missing, so the ID can
            // be stored on first use.
            RegistryKey currentUserKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Valrizo\ValrizoInstaller", true);
            if (currentUserKey == null)
            {
                currentUserKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valrizo\ValrizoInstaller");
            }

            // A GUID is generated only when no value exists, so later runs keep the first one.
            if (currentUserKey.GetValue("Ga4UserId") == null)
            {
                Guid ga4UserIdGuid = Guid.NewGuid();
                currentUserKey.SetValue("Ga4UserId", ga4UserIdGuid.ToString());
            }

            object guidObject = currentUserKey.GetValue("Ga4UserId");
            currentUserKey.Dispose();
            return guidObject.ToString();
        }
    }
}

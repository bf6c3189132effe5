using System;
using System.Windows;
using Valrizo.ValrizoInstaller.UsageAnalytics;

namespace Valrizo.ValrizoInstaller
{
    public partial class App : Application
    {
        /// <summary>
        /// Set only in the constructor, so every static method below throws if it is called before
        /// the App instance exists.
        /// </summary>
        private static Ga4Setup ga4Setup;

        public App()
        {
            InitializeComponent();
            ga4Setup = new Ga4Setup();
        }

        public static void SessionStarted()
        {
            ga4Setup.SendEventToGa("SessionStarted", 1);
        }

        public static void SetRegion(string chosenRegion)
        {
            // Upper-cased so that "us" and "US" reach analytics as one region; a null region
            // throws here.
            string region = chosenRegion.ToUpper();
            ga4Setup.SetRegion(region);
        }

        public static void ChosenMode(string chosenMode)
        {
            ga4Setup.SendEventToGa("ChosenMode_" + chosenMode, 1);
        }

        public static void AdjustGAForInstallationReport()
        {
            ga4Setup.AdjustGAForInstallationReport();
        }

        public static void ChosenModeForInstallation(string chosenMode)
        {
            ga4Setup.SendEventToGa("ChosenModeForInstallation_" + chosenMode, 1);
        }

        public
        static
        void
        Installation(string UsedMode, string app, string version, int operationType, int result)
        {
            // Operation types 1 to 3 are sent as themselves when the result is 5 and negated when
            // it is 6, so type 2 with result 6 sends -2. Any other type or result sends nothing.
            if (operationType == 1)
            {
                if (result == 5)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, 1);
                }
                else if (result == 6)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, -1);
                }
            }
            else if (operationType == 2)
            {
                if (result == 5)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, 2);
                }
                else if (result == 6)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, -2);
                }
            }
            else if (operationType == 3)
            {
                if (result == 5)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, 3);
                }
                else if (result == 6)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, -3);
                }
            }
        }
    }
}

/*
 * Forwards installer usage events to one shared Ga4Setup instance through static methods, so other
 * code can report events without holding a reference to it. The App constructor creates that
 * instance after InitializeComponent, and every static method calls it, so they rely on the App
 * having been constructed first. Event names join a fixed prefix to a caller-supplied mode, and
 * installation outcomes are encoded as signed numbers.
 */
using System;
using System.Windows;
using Valrizo.ValrizoInstaller.UsageAnalytics;

namespace Valrizo.ValrizoInstaller
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared by all static methods and null until the App constructor runs.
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
            // Uppercases with the current culture before forwarding, so "eu" becomes "EU"; a null
            // region throws here.
            string region = chosenRegion.ToUpper();
            ga4Setup.SetRegion(region);
        }

        public static void ChosenMode(string chosenMode)
        {
            // The mode is appended as-is, so mode "X" produces the event name "ChosenMode_X" with
            // value 1.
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

        public static void Installation(string UsedMode, string app, string version, InstallTaskEnum operationType, InstallationProgress result)
        {
            // The task's value (UnInstall 1, Install 2, both 3) is sent as itself when the result is
            // Successful and negated when it is Failed, so Install with Failed sends -2. Any other
            // task or result sends nothing.
            if (operationType == InstallTaskEnum.UnInstall)
            {
                if (result == InstallationProgress.Successful)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, 1);
                }
                else if (result == InstallationProgress.Failed)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, -1);
                }
            }
            else if (operationType == InstallTaskEnum.Install)
            {
                if (result == InstallationProgress.Successful)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, 2);
                }
                else if (result == InstallationProgress.Failed)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, -2);
                }
            }
            else if (operationType == (InstallTaskEnum.UnInstall | InstallTaskEnum.Install))
            {
                // Reached only when operationType is exactly the combined UnInstall and Install
                // flags, not when just one of them is set.
                if (result == InstallationProgress.Successful)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, 3);
                }
                else if (result == InstallationProgress.Failed)
                {
                    ga4Setup.SendInstallationEventToGA("Installation_" + UsedMode, app, version, -3);
                }
            }
        }
    }
}

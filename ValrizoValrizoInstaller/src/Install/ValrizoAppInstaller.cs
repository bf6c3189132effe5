/*
 * Runs the queued installs and uninstalls by launching msiexec.exe for each item, then turns its
 * exit code and output into a progress state and failure text for that item. InstallAll walks
 * AppsToInstall in order and awaits one item at a time. TryUninstall runs first, then TryInstall,
 * and EvaluateInstallationResult merges the two results, where null means that step was not part
 * of the item's task. InstallApp and UninstallApp throw for bad input, while the Try wrappers
 * catch those exceptions and turn them into failed results. OnApplicationInstalled is raised after
 * each msiexec run exits, whatever its exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RunProcessAsTask;

namespace Valrizo.ValrizoInstaller.Install
{
    public class ValrizoAppInstaller : IValrizoAppInstaller
    {
        /// <summary>
        /// Event payload naming the item and the single step, Install or UnInstall, that just
        /// finished. An Upgrade or Downgrade item therefore raises the event twice.
        /// </summary>
        public class OnApplicationInstalledHandlerArgs
        {

            public OnApplicationInstalledHandlerArgs(IAppToInstall appToInstall, InstallTaskEnum installTask)
            {
                AppToInstall = appToInstall;
                InstallTask = installTask;
            }
            public IAppToInstall AppToInstall { get; }

            public InstallTaskEnum InstallTask { get; }
        }

        public delegate void OnApplicationInstalledHandler(object sender, OnApplicationInstalledHandlerArgs args);

        /// <summary>
        /// Raised by InstallApp and UninstallApp once msiexec has exited, for successful and
        /// failing exit codes alike. It is not raised when an exception is thrown before or during
        /// the run.
        /// </summary>
        public event OnApplicationInstalledHandler OnApplicationInstalled;

        const string MsiExecExe = "msiexec.exe";

        /// <summary>
        /// Queue read by InstallAll. Its items' progress and failure text are written in place, and
        /// a null queue makes InstallAll do nothing.
        /// </summary>
        public IEnumerable<IAppToInstall> AppsToInstall { get; set; }

        public async Task InstallAll()
        {
            if (AppsToInstall == null)
                return;

            // Every item is marked Pending before any work starts, so the whole queue shows as
            // waiting while the first item runs.
            foreach (IAppToInstall appToInstall in AppsToInstall)
            {
                appToInstall.InstallationProgress = InstallationProgress.Pending;
            }

            foreach (IAppToInstall app in AppsToInstall)
            {
                app.InstallationProgress = InstallationProgress.InProgress;

                // Only an exact KeepUnchanged task is skipped and reset to Unknown. Any other task
                // goes through both Try steps, and each step checks its own flag.
                if (app.InstallTask == InstallTaskEnum.KeepUnchanged)
                {
                    app.InstallationProgress = InstallationProgress.Unknown;
                    continue;
                }
                // The uninstall is awaited before the install, so for Upgrade and Downgrade the
                // old version is removed before the new MSI runs. The install is still attempted
                // when the uninstall fails, and both results are kept.
                InstallResult uninstallResult = await TryUninstall(app);
                InstallResult installResult = await TryInstall(app);

                EvaluateInstallationResult(app, uninstallResult, installResult);
            }
        }

        /// <summary>
        /// Folds the two step results into one final state, where null means the step was not
        /// requested. With one step, that step decides. With both, a successful uninstall lets the
        /// install decide. A failed uninstall followed by a successful install still counts as
        /// Successful but keeps the uninstall text as the message. If both fail, the two messages
        /// are joined with CRLF, uninstall text first.
        /// </summary>
        private static void EvaluateInstallationResult(IAppToInstall app, InstallResult uninstall, InstallResult install)
        {
            if (uninstall == null)
            {
                // Both results are null when the task has neither flag, which leaves the item at
                // Unknown.
                if (install == null)
                {
                    app.InstallationProgress = InstallationProgress.Unknown;
                    return;
                }

                if (install.Successful)
                    app.InstallationProgress = InstallationProgress.Successful;
                else
                {
                    app.InstallationProgress = InstallationProgress.Failed;
                    app.InstallationFailedMessage = install.FailedMessage.ToString();
                }
                return;
            }

            if (install == null)
            {
                if (uninstall.Successful)
                    app.InstallationProgress = InstallationProgress.Successful;
                else
                {
                    app.InstallationProgress = InstallationProgress.Failed;
                    app.InstallationFailedMessage = uninstall.FailedMessage.ToString();
                }
                return;
            }

            if (uninstall.Successful)
            {
                // 'Update' - Uninstall update successful
                if (install.Successful)
                    app.InstallationProgress = InstallationProgress.Successful;
                else
                {
                    app.InstallationProgress = InstallationProgress.Failed;
                    app.InstallationFailedMessage = install.FailedMessage.ToString();
                }
                return;
            }

            // Example: an Upgrade where msiexec /x exits with 1605 and /i exits with 0 ends as
            // Successful, with the 1605 text and the uninstall output as its message.
            if (install.Successful)
            {
                // 'Update' - Uninstall update failed, but installation of update succeed
                app.InstallationProgress = InstallationProgress.Successful;
                app.InstallationFailedMessage = uninstall.FailedMessage.ToString();
            }
            else
            {
                app.InstallationProgress = InstallationProgress.Failed;
                app.InstallationFailedMessage =
                    string.Format("{0}\r\n{1}", uninstall.FailedMessage, install.FailedMessage);
            }
        }

        private async Task<InstallResult> TryInstall(IAppToInstall app)
        {
            InstallResult result = null;
            // Returns null when the task has no install step, which EvaluateInstallationResult
            // reads as not requested.
            if (app.HasInstallTask(InstallTaskEnum.Install))
            {
                // Without an accepted EULA, msiexec is never started and the step fails with a
                // fixed message.
                if (app.AcceptedEula)
                {
                    try
                    {
                        result = await InstallApp(app);
                    }
                    catch (Exception ex)
                    {
                        result = new InstallResult {Successful = false};
                        result.FailedMessage.AppendLine(ex.Message);
                    }
                }
                else
                {
                    result = new InstallResult {Successful = false};
                    result.FailedMessage.AppendLine("Not confirmed EULA");
                }
            }
            return result;
        }

        private async Task<InstallResult> TryUninstall(IAppToInstall app)
        {
            InstallResult result = null;
            // Same null-means-not-requested contract as TryInstall; no EULA check applies to
            // removal.
            if (app.HasInstallTask(InstallTaskEnum.UnInstall))
            {
                try
                {
                    result = await UninstallApp(app);
                }
                catch (Exception ex)
                {
                    result = new InstallResult {Successful = false};
                    result.FailedMessage.AppendLine(ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Throws for a null app, an empty MSI path or a file that does not exist, all before any
        /// process starts. An exit code other than 0, 1641 (restart started) or 3010 (restart needed)
        /// does not throw; it gives a failed result holding the readable code text followed
        /// by the captured output.
        /// </summary>
        public async Task<InstallResult> InstallApp(IAppToInstall app)
        {
            if (app == null)
                throw new ArgumentNullException("app");
            
            string msiFileName = app.MsiFullFileName;

            if (string.IsNullOrEmpty(msiFileName))
                throw new ArgumentNullException("msiFileName", "MSI file is not specified");

            if (!File.Exists(msiFileName))
                throw new FileNotFoundException("MSI file not found", msiFileName);

            var result = new InstallResult();
            try
            {
                // Runs msiexec /i with the path in quotes so spaces in it survive, and with
                // /passive so only a progress bar is shown and no prompts appear. Both output
                // streams are decoded as UTF-16, and the awaited task completes when the process
                // exits.
                ProcessResults processResult = await ProcessEx.RunAsync(
                    new ProcessStartInfo
                    {
                        FileName = MsiExecExe,
                        Arguments = "/i \"" + msiFileName + "\" /passive",
                        StandardOutputEncoding = Encoding.Unicode,
                        StandardErrorEncoding = Encoding.Unicode
                    });
                
                if (!IsSuccessExitCode(processResult.ExitCode))
                {
                    result.FailedMessage.AppendLine(ExitCodeToString(processResult.ExitCode));
                    // On failure the readable code text comes first, followed by the standard
                    // output lines joined with CRLF. Standard error is captured but not added.
                    result.FailedMessage.AppendLine(string.Join("\r\n", processResult.StandardOutput));
                    result.Successful = false;
                }
                else
                    result.Successful = true;
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown unchanged, so TryInstall
                // still receives it and the event below is skipped.
                Console.WriteLine(e);
                throw;
            }

            // Reached after a success code and after a failing code alike.
            OnApplicationInstalled?.Invoke(this, new OnApplicationInstalledHandlerArgs(app, InstallTaskEnum.Install));
            return result;
        }

        public async Task<InstallResult> UninstallApp(IAppToInstall app)
        {
            if (app == null)
                throw new ArgumentNullException("app");

            // The uninstall string must be present and, after trimming, must start with
            // msiexec.exe in any letter case. For example "MsiExec.exe /X{…}" passes, while a
            // string that starts with a quoted full path to msiexec is rejected. Both checks throw
            // before any process runs.
            if (string.IsNullOrEmpty(app.UninstallString))
                throw new ArgumentException("Uninstall string can't be empty", "UninstallString");
            
            var result = new InstallResult();
            string uninstallString = app.UninstallString;

            if (!uninstallString.Trim().ToLower().StartsWith(MsiExecExe.ToLower()))
            {
                throw new ArgumentException("Unsupported uninstall argument", "UninstallString");
            }
            // Only the product code is taken from the uninstall string; its other switches are
            // dropped and replaced by /x and /passive below.
            string productId = GetProductIdFromUninstallString(uninstallString);

            // Unlike InstallApp there is no try/catch here, so a failure to start msiexec goes
            // straight to TryUninstall.
            ProcessResults processResult = await ProcessEx.RunAsync(
                new ProcessStartInfo
                {
                    FileName = MsiExecExe,
                    Arguments = "/x {" + productId + "} /passive",
                    StandardOutputEncoding = Encoding.Unicode,
                    StandardErrorEncoding = Encoding.Unicode
                });
            // Failure text is built the same way as in InstallApp: code text first, then the
            // joined standard output.
            if (!IsSuccessExitCode(processResult.ExitCode))
            {
                result.FailedMessage.AppendLine(ExitCodeToString(processResult.ExitCode));
                result.FailedMessage.AppendLine(string.Join("\r\n", processResult.StandardOutput));
                result.Successful = false;
            }
            else
                result.Successful = true;
            // Raised with UnInstall as the step once the process has exited, whatever its code.
            OnApplicationInstalled?.Invoke(this, new OnApplicationInstalledHandlerArgs(app, InstallTaskEnum.UnInstall));
            return result;
        }

        /// <summary>
        /// Finds the first GUID-shaped run of hex digits, in the form 8-4-4-4-12, anywhere in the
        /// string and returns it without braces. UninstallApp wraps it in braces again. A string
        /// with no such run throws ArgumentException.
        /// </summary>
        private static string GetProductIdFromUninstallString(string uninstallString)
        {
            string productIdMatchesPattern = @"([a-fA-F0-9]{8}-([a-fA-F0-9]{4}-){3}[a-fA-F0-9]{12})";
            Match match = Regex.Match(uninstallString, productIdMatchesPattern);

            if (!match.Success || match.Groups.Count <= 0)
            {
                throw new ArgumentException("Unsupported uninstall argument", "UninstallString");
            }
            // Group 0 is the whole match, which here is the same text as the outer capture group.
            return match.Groups[0].Value;
        }

        /// <summary>
        /// 0 is plain success; 1641 (restart started) and 3010 (restart needed) are success too.
        /// </summary>
        private static bool IsSuccessExitCode(int exitCode)
        {
            return exitCode == 0 || exitCode == 1641 || exitCode == 3010;
        }

        /// <summary>
        /// Turns an msiexec exit code into a readable sentence for the failure message. For
        /// example, 1603 gives the fatal-error sentence, while an unlisted code such as 42 gives
        /// "Unknown error code [42]."
        /// </summary>
        private static string ExitCodeToString(int exitCode)
        {
            switch (exitCode)
            {
                case 0:
                    return "The action completed successfully.";
                case 13:
                    return "The data is invalid.";
                case 87:
                    return "One of the parameters was invalid.";
                case 120:
                    return "This value is returned when a custom action attempts to call a function that can't be called from custom actions. The function returns the value ERROR_CALL_NOT_IMPLEMENTED.";
                case 1259:
                    return "If Windows Installer determines a product might be incompatible with the current operating system, it displays a dialog box informing the user and asking whether to try to install anyway. This error code is returned if the user chooses not to try the installation.";
                case 1601:
                    return "The Windows Installer service couldn't be accessed. Contact your support personnel to verify that the Windows Installer service is properly registered.";
                case 1602:
                    return "User canceled the installation.";
                case 1603:
                    return "A fatal error occurred during installation.";
                case 1604:
                    return "Installation suspended, incomplete.";
                case 1605:
                    return "This action is only valid for products that are currently installed.";
                case 1606:
                    return "The feature identifier isn't registered.";
                case 1607:
                    return "The component identifier isn't registered.";
                case 1608:
                    return "This is an unknown property.";
                case 1609:
                    return "The handle is in an invalid state.";
                case 1610:
                    return "The configuration data for this product is corrupt. Contact your support personnel.";
                case 1611:
                    return "The component qualifier not present.";
                case 1612:
                    return "The installation source for this product isn't available. Verify that the source exists and that you can access it.";
                case 1613:
                    return "This installation package can't be installed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.";
                case 1614:
                    return "The product is uninstalled.";
                case 1615:
                    return "The SQL query syntax is invalid or unsupported.";
                case 1616:
                    return "The record field does not exist.";
                case 1618:
                    return "Another installation is already in progress. Complete that installation before proceeding with this install. For information about the mutex, see _MSIExecute Mutex.";
                case 1619:
                    return "This installation package couldn't be opened. Verify that the package exists and is accessible, or contact the application vendor to verify that this is a valid Windows Installer package.";
                case 1620:
                    return "This installation package couldn't be opened. Contact the application vendor to verify that this is a valid Windows Installer package.";
                case 1621:
                    return "There was an error starting the Windows Installer service user interface. Contact your support personnel.";
                case 1622:
                    return "There was an error opening installation log file. Verify that the specified log file location exists and is writable.";
                case 1623:
                    return "This language of this installation package isn't supported by your system.";
                case 1624:
                    return "There was an error applying transforms. Verify that the specified transform paths are valid.";
                case 1625:
                    return "This installation is forbidden by system policy. Contact your system administrator.";
                case 1626:
                    return "The function couldn't be executed.";
                case 1627:
                    return "The function failed during execution.";
                case 1628:
                    return "An invalid or unknown table was specified.";
                case 1629:
                    return "The data supplied is the wrong type.";
                case 1630:
                    return "Data of this type isn't supported.";
                case 1631:
                    return "The Windows Installer service failed to start. Contact your support personnel.";
                case 1632:
                    return "The Temp folder is either full or inaccessible. Verify that the Temp folder exists and that you can write to it.";
                case 1633:
                    return "This installation package isn't supported on this platform. Contact your application vendor.";
                case 1634:
                    return "Component isn't used on this machine.";
                case 1635:
                    return "This patch package couldn't be opened. Verify that the patch package exists and is accessible, or contact the application vendor to verify that this is a valid Windows Installer patch package.";
                case 1636:
                    return "This patch package couldn't be opened. Contact the application vendor to verify that this is a valid Windows Installer patch package.";
                case 1637:
                    return "This patch package can't be processed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.";
                case 1638:
                    return "Another version of this product is already installed. Installation of this version can't continue. To configure or remove the existing version of this product, use Add/Remove Programs in Control Panel.";
                case 1639:
                    return "Invalid command line argument. Consult the Windows Installer SDK for detailed command-line help.";
                case 1640:
                    return "The current user isn't permitted to perform installations from a client session of a server running the Terminal Server role service.";
                case 1641:
                    return "The installer has initiated a restart. This message indicates success.";
                case 1642:
                    return "The installer can't install the upgrade patch because the program being upgraded may be missing or the upgrade patch updates a different version of the program. Verify that the program to be upgraded exists on your computer and that you have the correct upgrade patch.";
                case 1643:
                    return "The patch package isn't permitted by system policy.";
                case 1644:
                    return "One or more customizations aren't permitted by system policy.";
                case 1645:
                    return "Windows Installer doesn't permit installation from a Remote Desktop Connection.";
                case 1646:
                    return "The patch package isn't a removable patch package.";
                case 1647:
                    return "The patch isn't applied to this product.";
                case 1648:
                    return "No valid sequence could be found for the set of patches.";
                case 1649:
                    return "Patch removal was disallowed by policy.";
                case 1650:
                    return "The XML patch data is invalid.";
                case 1651:
                    return "Administrative user failed to apply patch for a per-user managed or a per-machine application that is in advertised state.";
                case 1652:
                    return "Windows Installer isn't accessible when the computer is in Safe Mode. Exit Safe Mode and try again or try using system restore to return your computer to a previous state. Available beginning with Windows Installer version 4.0.";
                case 1653:
                    return "Couldn't perform a multiple-package transaction because rollback has been disabled. Multiple-package installations can't run if rollback is disabled. Available beginning with Windows Installer version 4.5.";
                case 1654:
                    return "The app that you're trying to run isn't supported on this version of Windows. A Windows Installer package, patch, or transform that has not been signed by Microsoft can't be installed on an ARM computer.";
                case 3010:
                    return "A restart is required to complete the install. This message indicates success. This does not include installs where the ForceReboot action is run.*/";
                default:
                    return $"Unknown error code [{exitCode}].";
            }
        }

        /// <summary>
        /// Result of one msiexec step. FailedMessage starts as an empty builder, so the failure
        /// paths append to it directly and EvaluateInstallationResult calls ToString on it without
        /// a null check.
        /// </summary>
        public class InstallResult
        {
            public bool Successful { get; set; }

            public StringBuilder FailedMessage { get; set; } = new StringBuilder();
        }
    }
}

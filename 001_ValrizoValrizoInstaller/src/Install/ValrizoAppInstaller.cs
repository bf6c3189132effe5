/*
 * Runs msiexec to remove and install the MSI packages of a list of work items, one item after
 * another, and records the outcome on each item. InstallAll walks AppsToInstall and, for each
 * entry, calls the uninstall step and then the install step according to its task flags. Each step
 * turns exceptions into a failed InstallResult, and EvaluateInstallationResult folds the two
 * results into the item's progress and failure message. InstallApp and UninstallApp launch msiexec
 * in passive mode, classify its exit code and raise OnApplicationInstalled once the process has
 * ended. AppsToInstall must be set before InstallAll is called.
 */
namespace Valrizo.ValrizoInstaller.Install
{
    using Valrizo.ValrizoInstaller.Util;
    using RunProcessAsTask;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    public class ValrizoAppInstaller : IValrizoAppInstaller
    {
        /// <summary>
        /// Program started for both steps, and also the prefix an uninstall string must begin with
        /// to be accepted.
        /// </summary>
        private const string MsiExecExe = "msiexec.exe";

        /// <summary>
        /// Signature of the OnApplicationInstalled event; the args carry the item and which step
        /// just finished.
        /// </summary>
        public delegate void OnApplicationInstalledHandler(object sender, OnApplicationInstalledHandlerArgs args);

        /// <summary>
        /// Event payload: the item the step ran for and whether it was the install or the uninstall
        /// step.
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

        /// <summary>
        /// Raised by InstallApp and UninstallApp after msiexec exits, whether or not the exit code
        /// counts as success; it is not raised when argument checks or process start throw.
        /// Handlers cannot yet see the outcome on the item, because EvaluateInstallationResult runs
        /// only after both steps return.
        /// </summary>
        public event OnApplicationInstalledHandler? OnApplicationInstalled;

        /// <summary>
        /// Work list for InstallAll; null makes InstallAll return without doing anything. The
        /// sequence is enumerated twice, so it has to yield the same items each time.
        /// </summary>
        public IEnumerable<IAppToInstall>? AppsToInstall { get; set; }

        public async Task InstallAll()
        {
            if (AppsToInstall == null)
                return;

            // Marks every entry Pending first, so the whole queue shows as waiting before the
            // first one starts.
            foreach (var app in AppsToInstall)
                app.InstallationProgress = InstallationProgress.Pending;

            foreach (var app in AppsToInstall)
            {
                // InProgress is set before the KeepUnchanged check, so even skipped entries pass
                // through it briefly.
                app.InstallationProgress = InstallationProgress.InProgress;

                // Compared with ==, so only a task exactly equal to KeepUnchanged is skipped; such
                // entries go back to Unknown.
                if (app.InstallTask == InstallTaskEnum.KeepUnchanged)
                {
                    app.InstallationProgress = InstallationProgress.Unknown;
                    continue;
                }

                // Uninstall runs before install, so for Upgrade or Downgrade the present version
                // is removed first. Each call is awaited before the next starts, so only one
                // msiexec runs at a time, and a failed uninstall does not stop the install.
                var uninstallResult = await TryUninstall(app);
                var installResult = await TryInstall(app);

                EvaluateInstallationResult(app, uninstallResult, installResult);
            }
        }

        /// <summary>
        /// Combines the two optional step results, where null means the step was not requested. A
        /// requested step that failed makes the item Failed, except when uninstall failed but
        /// install succeeded. For example, an upgrade whose uninstall exits with 1605 and whose
        /// install exits with 0 ends Successful, with the 1605 description and output stored as its
        /// message.
        /// </summary>
        private static void EvaluateInstallationResult(IAppToInstall app, InstallResult? uninstall, InstallResult? install)
        {
            if (uninstall == null)
            {
                // do nothing
                if (install == null)
                {
                    app.InstallationProgress = InstallationProgress.Unknown;
                    return;
                }

                // install only
                if (install.Successful)
                {
                    app.InstallationProgress = InstallationProgress.Successful;
                    return;
                }

                app.InstallationProgress = InstallationProgress.Failed;
                // Install only, failed: the message is the exit-code description plus msiexec
                // output, or the exception message from TryInstall.
                app.InstallationFailedMessage = install.FailedMessage.ToString();
                return;
            }

            // uninstall only
            if (install == null)
            {
                if (uninstall.Successful)
                {
                    app.InstallationProgress = InstallationProgress.Successful;
                    return;
                }

                app.InstallationProgress = InstallationProgress.Failed;
                app.InstallationFailedMessage = uninstall.FailedMessage.ToString();
                return;
            }

            // both install and uninstall
            if (uninstall.Successful)
            {
                if (install.Successful)
                {
                    app.InstallationProgress = InstallationProgress.Successful;
                    return;
                }

                app.InstallationProgress   = InstallationProgress.Failed;
                app.InstallationFailedMessage = install.FailedMessage.ToString();
                return;
            }

            if (install.Successful)
            {
                app.InstallationProgress = InstallationProgress.Successful;
                app.InstallationFailedMessage = uninstall.FailedMessage.ToString();
            }
            else
            {
                app.InstallationProgress = InstallationProgress.Failed;
                // Both failed: the two texts are joined by a line break, uninstall first.
                app.InstallationFailedMessage = $"{uninstall.FailedMessage}\r\n{install.FailedMessage}";
            }
        }

        /// <summary>
        /// Returns null when the task lacks the Install flag. Otherwise the install runs only if
        /// AcceptedEula is true, and any exception from InstallApp, including its argument and
        /// missing-file checks, becomes a failed result holding the exception message.
        /// </summary>
        private async Task<InstallResult?> TryInstall(IAppToInstall app)
        {
            InstallResult? installResult = null;
            if (app.HasInstallTask(InstallTaskEnum.Install))
            {
                if (app.AcceptedEula)
                {
                    try
                    {
                        installResult = await InstallApp(app);
                    }
                    catch (Exception ex)
                    {
                        // Wrapping the exception in a failed result keeps one broken item from
                        // ending InstallAll for the rest.
                        installResult = new InstallResult { Successful = false };
                        installResult.FailedMessage.AppendLine(ex.Message);
                    }
                }
                else
                {
                    installResult = new InstallResult { Successful = false };
                    installResult.FailedMessage.AppendLine("Not confirmed EULA");
                }
            }

            return installResult;
        }

        /// <summary>
        /// Returns null when the task lacks the UnInstall flag. Exceptions from UninstallApp, such
        /// as an empty, non-msiexec or code-less uninstall string, become a failed result holding
        /// the exception message; no EULA check applies to removal.
        /// </summary>
        private async Task<InstallResult?> TryUninstall(IAppToInstall app)
        {
            InstallResult? uninstallResult = null;
            if (app.HasInstallTask(InstallTaskEnum.UnInstall))
            {
                try
                {
                    uninstallResult = await UninstallApp(app);
                }
                catch (Exception ex)
                {
                    uninstallResult = new InstallResult { Successful = false };
                    uninstallResult.FailedMessage.AppendLine(ex.Message);
                }
            }

            return uninstallResult;
        }

        /// <summary>
        /// Outcome of one msiexec step. FailedMessage starts as an empty builder, so callers append
        /// to it without null checks, and it stays empty on success.
        /// </summary>
        public class InstallResult
        {
            public bool Successful { get; set; }
            public StringBuilder FailedMessage { get; set; } = new();
        }

        /// <summary>
        /// Performs app install
        /// <para>Cmd: msiexec.exe /i "PATH_TO_DOWNLOADED_MSI_FILE" /passive</para>
        /// <para>
        /// Runs the installation in unattended mode, with only a progress bar shown.
        /// The error messages are shown, but there are no initial windows or final window. 
        /// </para>
        /// </summary>
        public async Task<InstallResult> InstallApp(IAppToInstall app)
        {
            // These checks throw instead of returning a failed result; TryInstall converts them,
            // but a direct caller of this public method gets the exception.
            if (app == null)
                throw new ArgumentNullException(nameof(app));

            // The local MSI path comes from MsiFullFileName, not from the download link set by the
            // provider, so the package must already be on disk here.
            var msiFileName = app.MsiFullFileName;

            if (string.IsNullOrEmpty(msiFileName))
                throw new ArgumentNullException(nameof(msiFileName), "MSI file is not specified");

            if (!File.Exists(msiFileName))
                throw new FileNotFoundException("MSI file not found", msiFileName);

            var result = new InstallResult();
            try
            {
                var processStartInfo = new ProcessStartInfo
                {
                    FileName = MsiExecExe,
                    Arguments = "/i \"" + msiFileName + "\" /passive",
                    StandardErrorEncoding = Encoding.Unicode,
                    StandardOutputEncoding = Encoding.Unicode
                };

                // Awaits the process exit; the result supplies the exit code and the standard
                // output lines used below.
                var processResult = await ProcessEx.RunAsync(processStartInfo);
                // Any other exit code fails. The failure text is the code's description followed by
                // whatever msiexec wrote to standard output.
                if (!IsSuccessExitCode(processResult.ExitCode))
                {
                    result.FailedMessage.AppendLine(ExitCodeToString(processResult.ExitCode));
                    // StandardOutput arrives as separate lines and is rejoined with CRLF under the
                    // description.
                    result.FailedMessage.AppendLine(string.Join("\r\n", processResult.StandardOutput));
                    result.Successful = false;
                }
                else
                {
                    result.Successful = true;
                }
            }
            catch (Exception e)
            {
                // Writes the exception to the console and rethrows it, so OnApplicationInstalled
                // is skipped and TryInstall turns it into a failed result.
                Console.WriteLine(e);
                throw;
            }

            OnApplicationInstalled?.Invoke(this, new OnApplicationInstalledHandlerArgs(app, InstallTaskEnum.Install));

            return result;
        }

        public async Task<InstallResult> UninstallApp(IAppToInstall app)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));

            // Checked before parsing because this string is the only source of the product code to
            // remove.
            if (string.IsNullOrEmpty(app.UninstallString))
                throw new ArgumentException("Uninstall string can't be empty", nameof(app.UninstallString));

            var result = new InstallResult();

            var uninstallString = app.UninstallString;

            // Case-insensitive prefix check after trimming, so both "MsiExec.exe /X..." and "
            // msiexec.exe /I..." pass, and any other uninstaller is rejected.
            var isMsiExecUninstall = uninstallString.Trim()
                .ToLower()
                .StartsWith(MsiExecExe.ToLower());

            if (!isMsiExecUninstall)
                throw new ArgumentException("Unsupported uninstall argument", nameof(app.UninstallString));

            // Only the product code is kept from the uninstall string; its original switches are
            // discarded and replaced by /x below.
            var productId = GetProductIdFromUninstallString(uninstallString);

            var processStartInfo = new ProcessStartInfo
            {
                FileName               = MsiExecExe,
                Arguments              = $"/x {{{productId}}} /passive",
                StandardErrorEncoding  = Encoding.Unicode,
                StandardOutputEncoding = Encoding.Unicode
            };

            var processResult = await ProcessEx.RunAsync(processStartInfo);

            // Same exit-code handling as InstallApp; unlike there, exceptions from starting the
            // process are not logged here and reach TryUninstall directly.
            if (!IsSuccessExitCode(processResult.ExitCode))
            {
                result.FailedMessage.AppendLine(ExitCodeToString(processResult.ExitCode));
                result.FailedMessage.AppendLine(string.Join("\r\n", processResult.StandardOutput));
                result.Successful = false;
            }
            else
            {
                result.Successful = true;
            }

            // Raised with UnInstall as the step, so a handler can tell this call from the install
            // notification for the same item in an upgrade.
            OnApplicationInstalled?.Invoke(this, new OnApplicationInstalledHandlerArgs(app, InstallTaskEnum.UnInstall));

            return result;
        }

        /// <summary>
        /// Finds the first GUID-shaped run, 8-4-4-4-12 hex digits of either case, and returns it
        /// without surrounding braces; a string with no such run throws ArgumentException.
        /// </summary>
        private static string GetProductIdFromUninstallString(string uninstallString)
        {
            const string pattern = "([a-fA-F0-9]{8}-([a-fA-F0-9]{4}-){3}[a-fA-F0-9]{12})";

            var match = Regex.Match(uninstallString, pattern);

            if (!match.Success || match.Groups.Count <= 0)
                throw new ArgumentException("Unsupported uninstall argument", nameof(IAppToInstall.UninstallString));

            // Group 0 is the whole match, which here equals the outer capture group.
            var result = match.Groups[0].Value;
            return result;
        }

        /// <summary>
        /// 0 is plain success; 1641 (restart started) and 3010 (restart needed) are success too.
        /// </summary>
        private static bool IsSuccessExitCode(int exitCode)
        {
            // Every other code, including 1602 for a user cancel, counts as failure.
            return exitCode == 0 || exitCode == 1641 || exitCode == 3010;
        }

        /// <summary>
        /// Maps an msiexec exit code to readable text for FailedMessage. Unlisted codes such as 5
        /// fall back to "Unknown error code [5].". The success codes are listed too, but the steps
        /// above call this only after IsSuccessExitCode has returned false.
        /// </summary>
        private static string ExitCodeToString(int exitCode)
        {
            // More information: https://docs.microsoft.com/en-us/windows/win32/msi/error-codes
            return exitCode switch
            {
                0 => // ERROR_SUCCESS 
                    "The action completed successfully.",
                13 => // ERROR_INVALID_DATA
                    "The data is invalid.",
                87 => // ERROR_INVALID_PARAMETER 
                    "One of the parameters was invalid.",
                120 => // ERROR_CALL_NOT_IMPLEMENTED
                    "This value is returned when a custom action attempts to call a function that can't be called from custom actions. The function returns the value ERROR_CALL_NOT_IMPLEMENTED.",
                1259 => // ERROR_APPHELP_BLOCK
                    "If Windows Installer determines a product might be incompatible with the current operating system, it displays a dialog box informing the user and asking whether to try to install anyway. This error code is returned if the user chooses not to try the installation.",
                1601 => // ERROR_INSTALL_SERVICE_FAILURE
                    "The Windows Installer service couldn't be accessed. Contact your support personnel to verify that the Windows Installer service is properly registered.",
                1602 => // ERROR_INSTALL_USEREXIT
                    "User canceled the installation.",
                1603 => // ERROR_INSTALL_FAILURE
                    "A fatal error occurred during installation.",
                1604 => // ERROR_INSTALL_SUSPEND
                    "Installation suspended, incomplete.",
                1605 => // ERROR_UNKNOWN_PRODUCT
                    "This action is only valid for products that are currently installed.",
                1606 => // ERROR_UNKNOWN_FEATURE
                    "The feature identifier isn't registered.",
                1607 => // ERROR_UNKNOWN_COMPONENT,
                    "The component identifier isn't registered.",
                1608 => // ERROR_UNKNOWN_PROPERTY
                    "This is an unknown property.",
                1609 => // ERROR_INVALID_HANDLE_STATE
                    "The handle is in an invalid state.",
                1610 => // ERROR_BAD_CONFIGURATION
                    "The configuration data for this product is corrupt. Contact your support personnel.",
                1611 => // ERROR_INDEX_ABSENT
                    "The component qualifier not present.",
                1612 => // ERROR_INSTALL_SOURCE_ABSENT
                    "The installation source for this product isn't available. Verify that the source exists and that you can access it.",
                1613 => // ERROR_INSTALL_PACKAGE_VERSION
                    "This installation package can't be installed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.",
                1614 => // ERROR_PRODUCT_UNINSTALLED
                    "The product is uninstalled.",
                1615 => // ERROR_BAD_QUERY_SYNTAX
                    "The SQL query syntax is invalid or unsupported.",
                1616 => // ERROR_INVALID_FIELD
                    "The record field does not exist.",
                1618 => // ERROR_INSTALL_ALREADY_RUNNING
                    "Another installation is already in progress. Complete that installation before proceeding with this install. For information about the mutex, see _MSIExecute Mutex.",
                1619 => // ERROR_INSTALL_PACKAGE_OPEN_FAILED
                    "This installation package couldn't be opened. Verify that the package exists and is accessible, or contact the application vendor to verify that this is a valid Windows Installer package.",
                1620 => // ERROR_INSTALL_PACKAGE_INVALID
                    "This installation package couldn't be opened. Contact the application vendor to verify that this is a valid Windows Installer package.",
                1621 => // ERROR_INSTALL_UI_FAILURE
                    "There was an error starting the Windows Installer service user interface. Contact your support personnel.",
                1622 => // ERROR_INSTALL_LOG_FAILURE
                    "There was an error opening installation log file. Verify that the specified log file location exists and is writable.",
                1623 => // ERROR_INSTALL_LANGUAGE_UNSUPPORTED
                    "This language of this installation package isn't supported by your system.",
                1624 => // ERROR_INSTALL_TRANSFORM_FAILURE
                    "There was an error applying transforms. Verify that the specified transform paths are valid.",
                1625 => // ERROR_INSTALL_PACKAGE_REJECTED
                    "This installation is forbidden by system policy. Contact your system administrator.",
                1626 => // ERROR_FUNCTION_NOT_CALLED
                    "The function couldn't be executed.",
                1627 => // ERROR_FUNCTION_FAILED
                    "The function failed during execution.",
                1628 => // ERROR_INVALID_TABLE
                    "An invalid or unknown table was specified.",
                1629 => // ERROR_DATATYPE_MISMATCH
                    "The data supplied is the wrong type.",
                1630 => // ERROR_UNSUPPORTED_TYPE
                    "Data of this type isn't supported.",
                1631 => // ERROR_CREATE_FAILED
                    "The Windows Installer service failed to start. Contact your support personnel.",
                1632 => // ERROR_INSTALL_TEMP_UNWRITABLE
                    "The Temp folder is either full or inaccessible. Verify that the Temp folder exists and that you can write to it.",
                1633 => // ERROR_INSTALL_PLATFORM_UNSUPPORTED
                    "This installation package isn't supported on this platform. Contact your application vendor.",
                1634 => // ERROR_INSTALL_NOTUSED
                    "Component isn't used on this machine.",
                1635 => // ERROR_PATCH_PACKAGE_OPEN_FAILED
                    "This patch package couldn't be opened. Verify that the patch package exists and is accessible, or contact the application vendor to verify that this is a valid Windows Installer patch package.",
                1636 => // ERROR_PATCH_PACKAGE_INVALID
                    "This patch package couldn't be opened. Contact the application vendor to verify that this is a valid Windows Installer patch package.",
                1637 => // ERROR_PATCH_PACKAGE_UNSUPPORTED
                    "This patch package can't be processed by the Windows Installer service. You must install a Windows service pack that contains a newer version of the Windows Installer service.",
                1638 => // ERROR_PRODUCT_VERSION
                    "Another version of this product is already installed. Installation of this version can't continue. To configure or remove the existing version of this product, use Add/Remove Programs in Control Panel.",
                1639 => // ERROR_INVALID_COMMAND_LINE
                    "Invalid command line argument. Consult the Windows Installer SDK for detailed command-line help.",
                1640 => // ERROR_INSTALL_REMOTE_DISALLOWED
                    "The current user isn't permitted to perform installations from a client session of a server running the Terminal Server role service.",
                1641 => // ERROR_SUCCESS_REBOOT_INITIATED
                    "The installer has initiated a restart. This message indicates success.",
                1642 => // ERROR_PATCH_TARGET_NOT_FOUND
                    "The installer can't install the upgrade patch because the program being upgraded may be missing or the upgrade patch updates a different version of the program. Verify that the program to be upgraded exists on your computer and that you have the correct upgrade patch.",
                1643 => // ERROR_PATCH_PACKAGE_REJECTED
                    "The patch package isn't permitted by system policy.",
                1644 => // ERROR_INSTALL_TRANSFORM_REJECTED
                    "One or more customizations aren't permitted by system policy.",
                1645 => // ERROR_INSTALL_REMOTE_PROHIBITED
                    "Windows Installer doesn't permit installation from a Remote Desktop Connection.",
                1646 => // ERROR_PATCH_REMOVAL_UNSUPPORTED
                    "The patch package isn't a removable patch package.",
                1647 => // ERROR_UNKNOWN_PATCH
                    "The patch isn't applied to this product.",
                1648 => // ERROR_PATCH_NO_SEQUENCE
                    "No valid sequence could be found for the set of patches.",
                1649 => // ERROR_PATCH_REMOVAL_DISALLOWED
                    "Patch removal was disallowed by policy.",
                1650 => // ERROR_INVALID_PATCH_XML
                    "The XML patch data is invalid.",
                1651 => // ERROR_PATCH_MANAGED_ADVERTISED_PRODUCT
                    "Administrative user failed to apply patch for a per-user managed or a per-machine application that is in advertised state.",
                1652 => // ERROR_INSTALL_SERVICE_SAFEBOOT
                    "Windows Installer isn't accessible when the computer is in Safe Mode. Exit Safe Mode and try again or try using system restore to return your computer to a previous state. Available beginning with Windows Installer version 4.0.",
                1653 => // ERROR_FAIL_FAST_EXCEPTION
                    "Couldn't perform a multiple-package transaction because rollback has been disabled. Multiple-package installations can't run if rollback is disabled. Available beginning with Windows Installer version 4.5.",
                1654 => // ERROR_INSTALL_REJECTED
                    "The app that you're trying to run isn't supported on this version of Windows. A Windows Installer package, patch, or transform that has not been signed by Microsoft can't be installed on an ARM computer.",
                3010 => // ERROR_SUCCESS_REBOOT_REQUIRED
                    "A restart is required to complete the install. This message indicates success. This does not include installs where the ForceReboot action is run.*/",
                _ =>
                    $"Unknown error code [{exitCode}]."
            };
        }
    }
}

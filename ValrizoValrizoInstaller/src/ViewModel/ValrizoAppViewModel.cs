/*
 * Base view-model for one catalogue app on the selection pages. It exposes the model's display
 * data, opens the product web page, and builds a requirements text from the requested version's
 * platform range and dependencies. Dependency names are resolved through the owning page, which is
 * passed in as an IValrizoAppLooker, so only apps in that page's displayed list can appear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    public abstract class ValrizoAppViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The owning page; it is used only to turn dependency product names into display names.
        /// </summary>
        private IValrizoAppLooker valrizoAppLooker;
        public IValrizoApp ValrizoApp { get; }

        protected ValrizoAppViewModel(IValrizoApp valrizoApp, IValrizoAppLooker valrizoAppLooker)
        {
            ValrizoApp = valrizoApp;
            this.valrizoAppLooker = valrizoAppLooker;
            OpenProductPage = new NavigatorCommand<string>(OpenProductWebPage);
        }

        /// <summary>
        /// A blank or whitespace argument falls back to the model's ProductPageUrl; any exception
        /// from starting the process is caught and dropped, so a failed launch has no visible
        /// effect.
        /// </summary>
        private void OpenProductWebPage(string url)
        {
            try
            {
                // Shell execute opens the page in the default browser; .NET starts no browser without it.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                    string.IsNullOrWhiteSpace(url) ? ValrizoApp.ProductPageUrl : url) { UseShellExecute = true });
            }
            catch (Exception) { }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource AppImage => ValrizoApp.AppImage;
        public string DisplayName => ValrizoApp.DisplayName;
        public string LongName => ValrizoApp.LongName;
        public string Description => ValrizoApp.Description;

        /// <summary>
        /// Writes straight through to the model, with no equality check, so assigning the same
        /// version still raises both notices; Requirements is raised because its text depends on
        /// the version.
        /// </summary>
        public virtual IValrizoAppVersion RequestedVersion
        {
            get => ValrizoApp.RequestedVersion;
            set
            {
                ValrizoApp.RequestedVersion = value;
                OnPropertyChanged(nameof(RequestedVersion));
                OnPropertyChanged(nameof(Requirements));
            }
        }

        public NavigatorCommand<string> OpenProductPage { get; }

        #region Readonly
        /// <summary>
        /// Rebuilt on every read: one line with the platform name and API range, then one line per
        /// displayed app matching each dependency.
        /// </summary>
        public string Requirements
        {
            get
            {
                var response = new StringBuilder();
                string platform = "";
                // Maps the three known platform codes to a name; any other code leaves the name
                // empty.
                switch (ValrizoApp.SoftwarePlatform)
                {
                    case "INV":
                        platform = "Inventor"; 
                        break;
                    case "RVT":
                        platform = "Revit"; 
                        break;
                    case "VLT":
                        platform = "Vault Professional";
                        break;
                }

                var max = ValrizoApp.RequestedVersion.ApiVersionMax;
                var min = ValrizoApp.RequestedVersion.ApiVersionMin;

                // Only this platform's API numbers are shifted; for example, min 25 and max 27
                // become 2021 and 2023.
                if (ValrizoApp.SoftwarePlatform == "INV")
                {
                    min += 1996;
                    max += 1996;
                }
                // Equal bounds print one number; otherwise a range such as 2021 - 2023.
                var version = min == max ? $"{min}" : $"{min} - {max}";

                response.AppendLine($"{platform} {version}");

                foreach (var dependency in RequestedVersion.Dependencies)
                {
                    // If the looker or its list is unset, the dependency adds no line, and several
                    // displayed apps with the same product name each add one line.
                    var names = valrizoAppLooker?.GetValrizoApps(dependency.ProductName)?.Select(x => x.DisplayName)?.ToArray();
                    if (names != null)
                        foreach (var name in names)
                            response.AppendLine($"{name}");
                }

                return response.ToString();
            }
        }
        #endregion

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the default comparer finds the field already equal
        /// to the value.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}

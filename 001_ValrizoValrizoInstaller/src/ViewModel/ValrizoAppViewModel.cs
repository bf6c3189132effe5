/*
 * Shared base for per-app view models. It exposes the wrapped IValrizoApp's image and names,
 * forwards the requested version to the model, and builds a Requirements text. That text starts
 * with the platform name and API range of the requested version, then lists the display names of
 * apps matching each dependency. Changing RequestedVersion also raises a change for Requirements,
 * so the text refreshes with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Valrizo.ValrizoInstaller.Properties;
using System.Windows;
using System.Windows.Media;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Base view model for one IValrizoApp. It holds a looker, which the Requirements text uses to
    /// turn each dependency's product name into the display names of matching apps.
    /// </summary>
    public abstract class ValrizoAppViewModel : INotifyPropertyChanged
    {
        private IValrizoAppLooker valrizoAppLooker;

        public IValrizoApp ValrizoApp { get; }
        protected ValrizoAppViewModel(IValrizoApp valrizoApp, IValrizoAppLooker valrizoAppLooker)
        {
            ValrizoApp = valrizoApp;
            this.valrizoAppLooker = valrizoAppLooker;
            // The command parameter is an optional URL; a blank one falls back to the app's
            // product page.
            OpenProductPage = new NavigatorCommand<string>(OpenProductWebPage);
        }
        private void OpenProductWebPage(string url)
        {
            try
            {
                // Any exception from starting the process is caught and discarded, so the command
                // returns normally.
                Process.Start(string.IsNullOrWhiteSpace(url) ? ValrizoApp.ProductPageUrl : url);
            }
            catch (Exception)
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ImageSource AppImage => ValrizoApp.AppImage;
        public string DisplayName => ValrizoApp.DisplayName;
        public string LongName => ValrizoApp.LongName; 
        public string Description => ValrizoApp.Description;
        public virtual IValrizoAppVersion RequestedVersion
        {
            get { return ValrizoApp.RequestedVersion; }
            set
            {
                // Writes through to the model with no equality check, so every assignment raises
                // both notifications.
                ValrizoApp.RequestedVersion = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Requirements));
            }
        }
        public NavigatorCommand<string> OpenProductPage { get; }

        public string Requirements
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                string platformName = "";
                // An unrecognised platform code leaves the name empty, so the first line starts
                // with a space before the version.
                switch (ValrizoApp.SoftwarePlatform)
                {
                    case "INV":
                        platformName = "Inventor";
                        break;
                    case "RVT":
                        platformName = "Revit";
                        break;
                    case "VLT":
                        platformName = "Vault Professional";
                        break;

                }

                int maxApiVersion = ValrizoApp.RequestedVersion.ApiVersionMax;
                int minApiVersion = ValrizoApp.RequestedVersion.ApiVersionMin;
                // Inventor versions are shifted by 1996 before display; for example, min 25 and
                // max 27 print as 2021 - 2023.
                if(ValrizoApp.SoftwarePlatform == "INV")
                {
                    minApiVersion = minApiVersion + 1996;
                    maxApiVersion = maxApiVersion + 1996;
                }

                // Equal bounds print a single number; for example, 26 and 26 on a non-Inventor
                // platform give 26.
                string apiVersion = minApiVersion == maxApiVersion ? string.Format("{0}", minApiVersion) : string.Format("{0} - {1}", minApiVersion, maxApiVersion);
                sb.AppendLine(platformName + " " + apiVersion);

                foreach (var depInfo in RequestedVersion.Dependencies)
                {
                    var name = depInfo.ProductName;
                    // A null looker or a null result skips the dependency, and several apps
                    // sharing the product name each add a line.
                    var others = valrizoAppLooker?.GetValrizoApps(name)?.Select(x => x.DisplayName).ToArray();
                    if (others == null) continue;
                    foreach (var other in others)
                    {
                        // A null display name adds an empty line.
                        sb.AppendLine(other ?? "");
                    }
                }

                return sb.ToString();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

/*
 * Shows the license text of whichever app is bound to this card: each time the DataContext changes
 * to an IAppToInstall, the embedded browser navigates to that app's EULA HTML link.
 */
using System;
using System.Windows.Controls;

namespace Valrizo.ValrizoInstaller.Assets
{
    /// <summary>
    /// Interaction logic for EULAInfoCard.xaml
    /// </summary>
    public partial class EULAInfoCard : UserControl
    {
        public EULAInfoCard()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, including null, leaves the browser on its current page.
            if (!(e.NewValue is IAppToInstall appToInstall)) return;
            try
            {
                EulaWebBrowser.Navigate(appToInstall.EulaHtmlLink);
            }
            catch (Exception)
            {
                // If Navigate throws, for example when the link is not a valid URI, a small inline
                // page saying the EULA was not found is shown instead.
                string htmlNotFound = $@"
            <!DOCTYPE html>
            <html lang=""en"">
            <head>
                <meta charset=""UTF-8"">
                <meta http-equiv=""X-UA-Compatible"" content=""IE=edge"">
                <meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">
                <title>EULA Not Found</title>
            </head>
            <body>
                <h1>404 - Eula not found</h1>
            </body>
            </html>";
                EulaWebBrowser.NavigateToString(htmlNotFound);
            }
        }
    }
}

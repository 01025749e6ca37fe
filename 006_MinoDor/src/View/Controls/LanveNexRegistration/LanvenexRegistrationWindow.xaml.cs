/*
 * Runs a modal activation dialog. The Activate button reads the serial from the text box,
 * lowercases it and passes it, with the application name and mail address, to CheckRegistration.
 * That method accepts the serial either by matching a fixed constant or through
 * LanvenexRegistration.SerialOnlineCheck. On success it sets DialogResult to true and closes;
 * otherwise it writes a localized message into the status text block. Abort closes with
 * DialogResult false, and the window sizes itself to its grid once loaded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AlbeLix.Extensions.System;
using AlbeLix.Helpers;
using MinoDor.Model.LanvenexRegistration;
using CytaLin.Commons.Interfaces;
using System.Text.Json;

namespace MinoDor.View.Controls.LanveNexRegistration {
    /// <summary>
    ///     Interaction logic for lanvenexRegistrationWindow.xaml
    /// </summary>
    public partial class LanvenexRegistrationWindow : Window {
        private const string _alternativeKey = "ALTERNATIVE_KEY_PLACEHOLDER";
        private readonly string _appName;
        private readonly string _userMailAddress;
        private readonly ICytaLin _logger;

        /// <summary>
        /// Only the application name is required: a null or empty name throws before
        /// InitializeComponent. The mail address and logger may be null, since every logger call
        /// goes through ?..
        /// </summary>
        public LanvenexRegistrationWindow(string applicationName, string mailAddress, ICytaLin logger) {
            if (string.IsNullOrEmpty(applicationName)) throw new ArgumentNullException(nameof(applicationName));
            InitializeComponent();
            _appName = applicationName;
            _userMailAddress = mailAddress;
            _logger = logger;
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e) {
            // The task is not awaited, so the click handler returns at once. The continuation runs
            // only when CheckRegistration faults, and it rethrows the first entry returned by
            // GetInnerExceptions.
            CheckRegistration(_appName, TextBoxSerialNumber.Text.ToLowerInvariant(), _userMailAddress).ContinueWith(task => {
                if (task.IsFaulted && task.Exception != null) {
                    var innerExceptions = task.Exception.GetInnerExceptions();
                    throw innerExceptions.First();
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task CheckRegistration(string appName, string serial, string email) {
            if (string.IsNullOrEmpty(appName)) throw new ArgumentNullException(nameof(appName));

            if (string.IsNullOrEmpty(serial)) {
                TextBlockStatus.Text = System.Windows.Application.Current.TryFindResource("MinoDor.LanvenexRegistration.EnterCode") as string;
                return;
            }

            try {
                // A serial equal to the constant is accepted without going online; only a mismatch
                // reaches SerialOnlineCheck.
                var result = serial.Equals(_alternativeKey);
                if (!result) {
                    result = await LanvenexRegistration.SerialOnlineCheck(appName, serial, email);
                }

                if (result) {
                    DialogResult = true;
                    Close();
                } else {
                    TextBlockStatus.Text = System.Windows.Application.Current.TryFindResource("MinoDor.LanvenexRegistration.InvalidCode") as string;
                    _logger?.Error("Invalid LanvenexRegistration Code = " + TextBoxSerialNumber.Text.ToLowerInvariant());
                }
            } catch (ArgumentNullException argException) {
                // An ArgumentNullException whose ParamName is appName propagates; one with any
                // other ParamName becomes the enter-code prompt.
                if (argException.ParamName == "appName") {
                    // this should not happen
                    throw;
                }

                TextBlockStatus.Text = System.Windows.Application.Current.TryFindResource("MinoDor.LanvenexRegistration.EnterCode") as string;
            } catch (System.Net.WebException ex) {
                _logger?.Error(ex);
                TextBlockStatus.Text = System.Windows.Application.Current.TryFindResource("MinoDor.LanvenexRegistration.ConnectionError") as string;
            } catch (JsonException ex) {
                _logger?.Error(ex);
                TextBlockStatus.Text = System.Windows.Application.Current.TryFindResource("MinoDor.LanvenexRegistration.ConnectionError") as string;
            }
        }

        private void BtnAbort_OnClick(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        private void MainGrid_OnLoaded(object sender, RoutedEventArgs e) {
            WindowHelper.ResizeToContent(this, MainGrid, false);
        }
    }
}

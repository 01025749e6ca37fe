/*
 * Drives PrinoTia's registration view models and RegistrationManager against the StandIn server, a
 * temporary folder for local registration data and a DNS resolver that cannot answer. Setup joins
 * these parts for each test, and the view models it helps build share one Mediator. The tests read
 * the page a registration view model shows through SelectedView after form commands or Mediator
 * notifications, then ask the manager again for the registration status. They cover the free
 * e-mail sign-up, refused addresses, unlock keys and licenses, local storage of user and program
 * data, trial day counting and the error page.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using AbLanguage;
using AlbeLix.Helpers;
using AlbeLix.Models;
using CytaLin;
using CytaLin.Commons.Enumerations;
using DnsClient;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration;
using PrinoTia.Model.Registration.Enums;
using PrinoTia.Model.Registration.Local;
using PrinoTia.Model.Registration.Local.Models;
using PrinoTia.Model.Registration.Remote;
using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using PrinoTia.ViewModel.Mediator;
using PrinoTia.ViewModel.ViewModels.License;
using PrinoTia.ViewModel.ViewModels.License.Pages;
using PrinoTia.ViewModel.ViewModels.Login.Pages;
using PrinoTia.ViewModel.ViewModels.Normal;
using PrinoTia.ViewModel.ViewModels.Normal.Pages;

using StandInServer;

using Xunit;

namespace Tests
{
    public class PrinoTiaTests
    {
        /// <summary>The parts as PrinoTiaFacade.Compose joins them, against the stand-in; no DNS server is reachable.</summary>
        private sealed class Setup : IDisposable
        {
            /// <summary>
            /// The temporary folder holds both the log file and the local registration data, and is
            /// removed in Dispose.
            /// </summary>
            public readonly TempFolder Temp = new TempFolder();
            /// <summary>
            /// AppId 4711 identifies the program in local data; Title is what the license
            /// introduction is formatted with.
            /// </summary>
            public readonly AppInformation App = new AppInformation { AppId = 4711, AppName = "EasyLineArt", Title = "Easy Line Art", PromoTag = "web" };
            public readonly Log Log;
            public readonly Language Language;
            public readonly Mediator Mediator = new Mediator();
            public readonly EmailValidationProvider Email;
            public readonly RegistrationManager Manager;

            /// <summary>
            /// The license-form test passes false to turn off LiteRegistration; every other test
            /// keeps it on.
            /// </summary>
            public Setup(bool liteRegistration = true)
            {
                _ = StandIn.Server;
                App.Features.LiteRegistration = liteRegistration;
                // A GUID in the logger name keeps loggers from separate Setup instances from
                // sharing a name.
                Log = new Log(null, "1", CytaLinLevel.Info, Temp.File("p.log"), loggerName: "prinotia-" + Guid.NewGuid());
                Language = new Language(null, Log);
                // Mail-domain lookups go to loopback port 9 with a 300 ms timeout and no retries,
                // so they fail fast.
                Email = new EmailValidationProvider(Log, _ => new LookupClient(new LookupClientOptions(new IPEndPoint(IPAddress.Loopback, 9)) { Timeout = TimeSpan.FromMilliseconds(300), Retries = 0 }));
                // RemoteHostSetting.Resolve maps each configured host to the address App.config
                // gives it; "t" is passed as the token to both remote endpoints.
                Manager = new RegistrationManager(
                    new RemoteLicenseService(Log, new RemoteLicenseEndpoint(RemoteHostSetting.Resolve("https://licensing.example/v1/productlicenses"), "t")),
                    new RemoteRegistrationService(Log, new RemoteRegistrationEndpoint(RemoteHostSetting.Resolve("https://licensing.example/v1"), "t")),
                    new LocalRegistrationService(new LocalRegistrationEndpoint(Temp.Path), new RegistrationTimeProvider()),
                    Email, new TrialCalculationProvider(new RegistrationTimeProvider()), Log);
            }

            public void Dispose()
            {
                // The log writes into Temp, so it is shut down before the folder is deleted.
                Log.Shutdown();
                Temp.Dispose();
            }
        }

        /// <summary>
        /// The free sign-up of the Login flow ("continue free", e-mail form, waiting page) against the stand-in. The
        /// Login flow's host, which sets the Free type, needs WPF's Application: the Normal host shows the pages here.
        /// </summary>
        [Fact]
        public async Task FreeRegistration_GoesFromRequestThroughWaitingToRegisteredOnceTheLinkIsOpened()
        {
            using var s = new Setup();
            s.App.Features.LoginEnabled = true;
            var registration = new RegistrationViewModel(s.App, s.Log, s.Mediator, s.Manager);
            var form = new LoginOnlineRegistrationViewModel(s.Manager, s.Email, s.Mediator, s.Log, "contact", s.App, s.Language);
            // The waiting page's view model is built but not kept; the test sees it only through
            // the page changes on registration.
            _ = new WaitingForActivationViewModel(s.Log, s.Mediator, s.Manager, new RemoteRegistrationService(s.Log, new RemoteRegistrationEndpoint(RemoteHostSetting.Resolve("https://licensing.example/v1"), "t")), "contact", s.App, s.Language);
            // A unique address lets the test pick its own confirmation link out of the server's
            // shared received file.
            var email = $"free-{Guid.NewGuid():N}@example.com";

            // Continuing free switches the registration host to the e-mail form.
            form.ContinueFreeCommand.Execute(null);
            Assert.Equal("OnlineRegistrationView", registration.SelectedView);
            form.Email = email;
            form.TermsAccepted = true;
            // After the request, the host shows the waiting page and the manager reports
            // WaitingForActivation.
            await form.RequestRegistration();

            Assert.Equal("WaitingForActivationView", registration.SelectedView);
            Assert.Equal(RegistrationStatus.WaitingForActivation, await s.Manager.RegisterProgramOnline(s.App, CultureInfo.InvariantCulture, CancellationToken.None));

            // The "e-mail": the link the stand-in wrote for this address; opening it confirms the address.
            var link = File.ReadAllLines(Path.Combine(StandIn.Server.DataFolder, EmailRegistrationRoutes.ReceivedFile)).Last(line => line.StartsWith(email + " ")).Split(' ')[1];
            using (var client = new WebClient())
                client.DownloadString(link);
            // Waits at most 100 × 100 ms = 10 seconds for the host to reach the success page after
            // the link was opened.
            for (var i = 0; i < 100 && registration.SelectedView != "SuccessView"; i++)
                await Task.Delay(100);

            Assert.Equal("SuccessView", registration.SelectedView);
            Assert.Equal(RegistrationStatus.Registered, await s.Manager.RegisterProgramOnline(s.App, CultureInfo.InvariantCulture, CancellationToken.None));
            Assert.True(s.Manager.GotRegisteredAlready(s.App));
        }

        [Fact]
        public void OnlineRegistration_InvalidAddress_IsAValidationErrorAndCannotBeSent()
        {
            using var s = new Setup();
            var form = new OnlineRegistrationViewModel(s.Manager, s.Email, s.Mediator, s.Log, s.App, s.Language);

            // An address written with "(at)" and without a top-level domain fails validation:
            // errors are set, the valid indicator is hidden, the command cannot run and no user is
            // stored.
            form.Email = "anna.muster(at)example";
            form.TermsAccepted = true;

            Assert.True(form.HasErrors);
            Assert.False(form.IsValidEmailIndicatorVisible);
            Assert.False(form.RequestRegistrationCommand.CanExecute(null));
            Assert.Null(s.Manager.GetUser());
        }

        [Fact]
        public async Task UnlockKey_IsRefused_AndTheProgramStaysUnregistered()
        {
            using var s = new Setup();
            var unlock = new UnlockKeyViewModel(new UnlockKeyValidationProvider(), s.Mediator, s.Log, s.Manager, s.App, s.Language, "contact");

            // This code is expected to fail validation, so the command stays disabled and the
            // program remains unregistered.
            unlock.UnlockCode = "ABCD-EFGH-IJKL-MNOP";
            unlock.TermsAccepted = true;

            Assert.True(unlock.HasErrors);
            Assert.False(unlock.UnlockCodeCommand.CanExecute(null));
            Assert.False(s.Manager.GotRegisteredAlready(s.App));
            Assert.Equal(RegistrationStatus.Unregistered, await s.Manager.RegisterProgramOnline(s.App, CultureInfo.InvariantCulture, CancellationToken.None));
        }

        [Fact]
        public async Task LicenseForm_ShowsItsIntroduction_RefusedActivationShowsTheMessage_AndLeavesTheProgramUnregistered()
        {
            using var s = new Setup(liteRegistration: false);
            var registration = new LicenseRegistrationViewModel(s.App, s.Log, s.Mediator, s.Manager);
            var form = new LicenseOnlineRegistrationViewModel(s.Manager, s.Email, s.Mediator, s.Log, s.App, s.Language);

            form.License = "LIC-0001-0002";
            form.TermsAccepted = true;
            await form.RequestRegistration();

            // The two translations differ, so the next assertion shows the form uses the license
            // introduction, filled in with the app's Title.
            Assert.NotEqual(s.Language.GetTranslation("PrinoTia.Introduction"), s.Language.GetTranslation("PrinoTia.LicenseIntroduction"));
            Assert.Equal(string.Format(s.Language.GetTranslation("PrinoTia.LicenseIntroduction"), s.App.Title), form.Introduction);
            Assert.True(form.ShowErrorMessage);
            Assert.Equal("OnlineRegistrationView", registration.SelectedView);
            // A refused activation leaves zero days until license expiry.
            Assert.Equal(0, s.Manager.GetDaysUntilLicenseExpires(s.App));
            Assert.Equal(RegistrationStatus.Unregistered, await registration.Register(CultureInfo.InvariantCulture));
        }

        [Fact]
        public void LocalStorage_KeepsUserAndProgramsInProgramData()
        {
            using var temp = new TempFolder();
            var app = new AppInformation { AppId = 7 };
            var service = new LocalRegistrationService(new LocalRegistrationEndpoint(temp.Path), new RegistrationTimeProvider());
            service.SetLocalUser(new User { Email = "a@b.de", FirstName = "A", IxnoTec = "0f8fad5b-d9cb-469f-a165-70867728950e" });
            // Both the user and the program's status are written to one .programData file in the
            // folder.
            service.SetRegistrationStatus(app, RegistrationStatus.WaitingForActivation);

            Assert.True(File.Exists(temp.File(".programData")));
            // A second service on the same folder reads the file back; the value given as IxnoTec
            // is expected to come back as AbUserId.
            var again = new LocalRegistrationService(new LocalRegistrationEndpoint(temp.Path), new RegistrationTimeProvider());
            Assert.Equal("a@b.de", again.GetLocalUser().Email);
            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", again.GetLocalUser().AbUserId);
            Assert.Equal(RegistrationStatus.WaitingForActivation, again.GetProgramRegistration(app).Status);
        }

        [Fact]
        public void LocalEndpoint_RefusesDataWithoutProgramRegistrations_AndReadsAnUnreadableFileAsNone()
        {
            using var temp = new TempFolder();
            var endpoint = new LocalRegistrationEndpoint(temp.Path);
            // Writing data whose ProgramRegistrations is null throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => endpoint.Write(new LocalRegistrationData { ProgramRegistrations = null }));

            File.WriteAllText(temp.File(".programData"), "not a zip");
            // A file that cannot be read as registration data yields null instead of an exception.
            Assert.Null(endpoint.ReadRegistrationData());
        }

        [Theory]
        [InlineData(31, 0)]
        [InlineData(0, 30)]
        public void TrialDays_CountFromTheFirstStart(int firstStartDaysAgo, int daysLeft)
        {
            using var s = new Setup();
            // The collection initializer adds to the ProgramRegistrations list the new object
            // already holds; the manager then reads this first start from the Setup's folder.
            new LocalRegistrationEndpoint(s.Temp.Path).Write(new LocalRegistrationData
            {
                ProgramRegistrations = { new ProgramRegistration { AppId = s.App.AppId, FirstStart = DateTime.UtcNow.AddDays(-firstStartDaysAgo) } }
            });

            Assert.Equal(daysLeft, s.Manager.GetDaysUntilTrialExpires(s.App, 30));
        }

        [Fact]
        public async Task Polling_ErrorFromTheService_ShowsTheErrorPage()
        {
            using var s = new Setup();
            var registration = new RegistrationViewModel(s.App, s.Log, s.Mediator, s.Manager);
            var error = new ErrorViewModel(s.Log, s.Mediator, "contact", s.Language);
            // A registration service pointed at loopback port 9, where no service is expected to
            // answer.
            var unreachable = new RemoteRegistrationService(s.Log, new RemoteRegistrationEndpoint("http://127.0.0.1:9", "t"));
            var waiting = new WaitingForActivationViewModel(s.Log, s.Mediator, s.Manager, unreachable, "contact", s.App, s.Language);

            // The user is sent before polling starts, so polling runs for this address.
            s.Mediator.NotifyColleagues("RefreshUserInstance", new User { Email = "anna.muster@example.com" });
            s.Mediator.NotifyColleagues("StartPollingForActivation");
            // The private PollingTask is read through reflection and awaited, so polling has
            // finished before the assertions run.
            await (Task)typeof(WaitingForActivationViewModel).GetProperty("PollingTask", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(waiting);

            Assert.Equal("ErrorView", registration.SelectedView);
            // The failed poll is expected to show the error page with the Unknown newsletter
            // status as its code.
            Assert.Equal((int)UserInNewsletterStatus.Unknown, error.ErrorCode);
        }

        [Fact]
        public void ErrorPage_MessageWithoutResponse_DropsTheEarlierCode()
        {
            using var s = new Setup();
            var error = new ErrorViewModel(s.Log, s.Mediator, "contact", s.Language);

            // A message carrying a response sets the error code from its status; a later message
            // without a response resets the code to -1.
            s.Mediator.NotifyColleagues("ShowSoftErrorView", new IsUserInNewsletterResponse(UserInNewsletterStatus.ServerError));
            Assert.Equal((int)UserInNewsletterStatus.ServerError, error.ErrorCode);
            s.Mediator.NotifyColleagues("ShowSoftErrorView");
            Assert.Equal(-1, error.ErrorCode);
        }
    }
}

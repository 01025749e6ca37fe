/*
 * Restarts the application so that the registration window shows on the next start. It forces the
 * registration window to show, clears the application type and asks the main window to close. If
 * closing is refused, it logs, restores the previous type and starts nothing. Otherwise it starts
 * NordaZa.exe with the -restart argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using AlbeLix.Helpers;
using AlbeLix.Models;
using AlbeLix.Models.Enums;
using CytaLin.Commons.Interfaces;
using PrinoTia;

namespace MinoDor.Helpers
{
    public static class RestartWithRegistrationHelper
    {
        public static async System.Threading.Tasks.Task RestartApplicationAndShowRegistration(ICytaLin log)
        {
            PrinoTiaFacade.ForceShowRegistrationWindow();
            var previousAppType = PrinoTiaFacade.ApplicationType;
            PrinoTiaFacade.SetApplicationType(ApplicationType.Undefined);
            var app = System.Windows.Application.Current as AbstractApplication;
            var closed = await app?.TryCloseMainWindowAsync();
            if (!closed)
            {
                log?.Info($"Restart was aborted. Resetting application type to {previousAppType}");
                PrinoTiaFacade.SetApplicationType(previousAppType);
                return;
            }

            var appInfo = AbstractApplication.AppInformation;
            string path;
            // In debug mode the executable is taken from the application's own folder; otherwise
            // ApplicationPathHelper resolves its path from the app information.
            if (appInfo?.DebugMode ?? false)
            {
                path = Path.Combine(ApplicationPathHelper.GetApplicationPath(), "NordaZa.exe");
            }
            else
            {
                path = ApplicationPathHelper.GetNordaZaPath(appInfo, true, log);
            }
            var startInfo = new ProcessStartInfo(path)
            {
                Arguments = "-restart"
            };
            Process.Start(startInfo);
        }
    }
}

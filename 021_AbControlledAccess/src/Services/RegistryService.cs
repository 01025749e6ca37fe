/*
 * Writes policy values under the 64-bit view of HKLM that turn on the controlled folder access
 * allow list and add each given executable path to it. The policy key and its AllowedApplications
 * subkey are created when absent. Each key is disposed when the method ends, even when an
 * exception is thrown, and this method does not catch exceptions, so they reach the caller.
 */
using System.Collections.Generic;
using AbControlledAccess.Services.Interfaces;
using CytaLin.Commons.Interfaces;
using Microsoft.Win32;

namespace AbControlledAccess.Services
{
    /// <summary>
    /// Adds programs to the allowed applications of controlled folder access through the Windows Defender policy keys
    /// in the registry (needs administrator rights; errors reach the caller).
    /// </summary>
    public class RegistryService : IControlledAccessService
    {
        private const string ControlledFolderAccessKey =
            @"SOFTWARE\Policies\Microsoft\Windows Defender\Windows Defender Exploit Guard\Controlled Folder Access";

        private readonly ICytaLin _log;

        public RegistryService(ICytaLin log)
        {
            _log = log;
        }

        public void AllowAccessToControlledFolders(IList<string> executables)
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var policyKey = localMachine.CreateSubKey(ControlledFolderAccessKey))
            using (var allowedKey = policyKey.CreateSubKey("AllowedApplications"))
            {
                policyKey.SetValue("ExploitGuard_ControlledFolderAccess_AllowedApplications", 1, RegistryValueKind.DWord);
                foreach (var executable in executables)
                {
                    // Each path becomes a value name with string data "0". A path that is already
                    // listed is overwritten rather than duplicated.
                    allowedKey.SetValue(executable, "0", RegistryValueKind.String);
                    _log?.Info($"Allowed {executable} through controlled folder access");
                }
            }
        }
    }
}

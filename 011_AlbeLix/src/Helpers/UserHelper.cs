namespace AlbeLix.Helpers;

using System;
using System.Management;
using System.Security.Principal;
using CytaLin.Commons.Interfaces;

public static class UserHelper
{
    /// <summary>
    /// Gets the name of the logged in user.
    /// </summary>
    /// <param name="withoutDomain">if set to true [without domain].</param>
    public static string? GetLoggedInUserName(bool withoutDomain = false)
    {
        string? user = null;

        // Reads the interactive console user via WMI, which can differ from the identity running
        // this process.
        using ManagementClass oManagementClass = new ManagementClass("Win32_ComputerSystem");
        using ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
        using ManagementObjectCollection.ManagementObjectEnumerator enumerator = oManagementObjectCollection.GetEnumerator();
        // Only the first instance is read; the UserName property can be null when nobody is logged
        // in, in which case null is returned.
        enumerator.MoveNext();
        ManagementBaseObject oManagementBaseObject = enumerator.Current;
        string? userName = (string?)(oManagementBaseObject["UserName"]);

        if(withoutDomain && userName != null)
        {
            var domainParts = userName.Split('\\');
            user = domainParts[domainParts.Length - 1];
        }
        else
        {
            user = userName;
        }

        return user;
    }

    /// <summary>
    /// Gets the name of the user.
    /// </summary>
    /// <param name="withoutDomain">if set to true [without domain].</param>
    public static string GetUserName(bool withoutDomain = false)
    {
        using var windowsIdentity = WindowsIdentity.GetCurrent();
        // Falls back to Environment.UserName when the token name is empty.
        var userName = !string.IsNullOrEmpty(windowsIdentity.Name) ? windowsIdentity.Name : Environment.UserName;

        if(withoutDomain)
        {
            var domainParts = userName.Split('\\');
            return domainParts[domainParts.Length - 1];
        }

        return userName;
    }

    /// <summary>
    /// Updates the username with the logged in username in the path string.
    /// </summary>
    /// <param name="log">The log.</param>
    /// <param name="path">The path.</param>
    public static bool UpdatePathWithLoggedInUser(ICytaLin? log, ref string path)
    {
        try
        {
            //no domain
            string? loggedInUserName = UserHelper.GetLoggedInUserName(true);
            string userName = UserHelper.GetUserName(true);

            if(loggedInUserName != null && userName != null)
            {
                // Plain substring replace, so every occurrence of the process user name in the
                // path is swapped, not just a folder segment.
                path = path.Replace(userName, loggedInUserName);
            }

            // Returns true even when no replacement took place; false only means an exception was
            // caught and logged.
            return true;
        }
        catch(Exception ex)
        {
            log?.Error("Error while replacing username in path", ex);
            return false;
        }
    }
}

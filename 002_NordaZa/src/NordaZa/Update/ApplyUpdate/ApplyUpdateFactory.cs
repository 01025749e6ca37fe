/*
 * Builds the list of update plugins by loading one assembly and creating every concrete
 * IApplyUpdate type in it, each given the configuration through Init. The assembly is chosen in
 * order: the one named in ApplyUpdate.cfg in the download folder, else NordaZa.UpdateRoutines.dll
 * in the download folder, else that file in the program folder. Any exception while loading or
 * creating types is swallowed, leaving the list empty or holding only the plugins added before the
 * failure.
 */
using NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;
using Alnetor.Launcher.Update.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NordaZa.Update.ApplyUpdate
{
    public class ApplyUpdateFactory
    {
        private const string CustomizedApplyUpdateConfigFile = "ApplyUpdate.cfg";
        private const string NordaZaUpdateroutinesDll = "NordaZa.UpdateRoutines.dll";

        public List<IApplyUpdate> Create(UpdateConfiguration configuration)
        {
            List<IApplyUpdate> result = new List<IApplyUpdate>();

            FileInfo customizedApplyUpdateConfig = new FileInfo(System.IO.Path.Combine(configuration.DownloadFolder, CustomizedApplyUpdateConfigFile));
            if (customizedApplyUpdateConfig.Exists)
            {
                ConfigurationManager<CustomisedUpdateRoutine> configurationManager = new ConfigurationManager<CustomisedUpdateRoutine>(System.IO.Path.Combine(configuration.DownloadFolder, CustomizedApplyUpdateConfigFile));
                CustomisedUpdateRoutine customisedUpdateRoutineConfig = configurationManager.Load();

                // No folder is passed, so the name resolves against the download folder; a
                // relative name such as "Sub\Routines.dll" is allowed.
                AddApplyUpdateFromAssembly(configuration, customisedUpdateRoutineConfig.ApplyUpdateAssembly, result);
            }
            else if (File.Exists(System.IO.Path.Combine(configuration.DownloadFolder, NordaZaUpdateroutinesDll)))
            {
                AddApplyUpdateFromAssembly(configuration, NordaZaUpdateroutinesDll, result, configuration.DownloadFolder);
            }
            else if (File.Exists(System.IO.Path.Combine(configuration.ProgramFolder, NordaZaUpdateroutinesDll)))
            {
                AddApplyUpdateFromAssembly(configuration, NordaZaUpdateroutinesDll, result, configuration.ProgramFolder);
            }

            return result;
        }

        private void AddApplyUpdateFromAssembly(UpdateConfiguration configuration, string assemblyName, List<IApplyUpdate> result, string folder = null)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(folder))
                {
                    folder = configuration.DownloadFolder;
                }

                // GetFullPath collapses ".." segments, so with folder C:\App\Download the name
                // "..\Other.dll" becomes C:\App\Other.dll and is rejected by the check below.
                string assemblyPath = Path.GetFullPath(Path.Combine(folder, assemblyName));
                if (!IsInsideFolder(folder, assemblyPath))
                {
                    return;
                }

                Assembly assembly = Assembly.LoadFrom(assemblyPath);

                Type interfaceToFind = typeof(IApplyUpdate);
                // Interfaces and abstract classes are excluded because they cannot be
                // instantiated. If GetTypes throws, the catch below leaves the list without
                // plugins from this assembly.
                Type[] types = assembly.GetTypes().Where(p => interfaceToFind.IsAssignableFrom(p) && !p.IsInterface && !p.IsAbstract).ToArray();
                AddApplyUpdatePlugin(result, configuration, types);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The trailing separator stops a sibling from passing: root "C:\App\Download\" is not a
        /// prefix of "C:\App\Download2\x.dll". Trimming first keeps one separator whether or not
        /// the folder ends with one.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fullPath)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void AddApplyUpdatePlugin(List<IApplyUpdate> list, UpdateConfiguration configuration, params Type[] types)
        {
            foreach (var type in types)
            {
                // CreateInstance needs a public parameterless constructor; a type without one
                // throws, and the caller's catch skips the remaining types.
                IApplyUpdate plugin = (IApplyUpdate)Activator.CreateInstance(type);
                plugin.Init(configuration);
                list.Add(plugin);
            }
        }

    }
}

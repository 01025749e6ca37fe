/*
 * Ready reports true when the program folder exists, holds at least one top-level file and holds
 * no *.backup files. Apply runs the first plugin from ApplyUpdateFactory whose CanApplyUpdate
 * returns true. Apply does not call Ready itself.
 */
using System.IO;
using System.Linq;
using NordaZa.Update.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;

namespace NordaZa.Update
{
    public class RevertManager
    {
        private UpdateConfiguration _config;

        public RevertManager(UpdateConfiguration config)
        {
            _config = config;
        }

        public bool Ready()
        {
            DirectoryInfo programFolder = new DirectoryInfo(_config.ProgramFolder);

            return programFolder.Exists &&
                   !programFolder.GetFiles("*.backup").Any() &&
                   programFolder.GetFiles().Count() > 0 ;
        }

        public void Apply()
        {
            ApplyUpdateFactory updateFactory = new ApplyUpdateFactory();
            foreach (IApplyUpdate plugin in updateFactory.Create(_config))
            {
                if (plugin.CanApplyUpdate())
                {
                    plugin.ApplyUpdate();
                    // Only the first capable plugin runs, in the order the factory returned them.
                    break;
                }
            }
        }
    }
}

/*
 * Holds the assembly file name read from ApplyUpdate.cfg, naming the update-routine assembly to
 * load.
 */
namespace Alnetor.Launcher.Update.Configuration
{
public class CustomisedUpdateRoutine
{
        public string ApplyUpdateAssembly { get; set; }
}
}

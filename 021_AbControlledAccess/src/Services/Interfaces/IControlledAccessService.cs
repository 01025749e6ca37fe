using System.Collections.Generic;

namespace AbControlledAccess.Services.Interfaces
{
    /// <summary>
    /// Lets programs write to the folders that Windows' controlled folder access protects.
    /// </summary>
    public interface IControlledAccessService
    {
        void AllowAccessToControlledFolders(IList<string> executables);
    }
}

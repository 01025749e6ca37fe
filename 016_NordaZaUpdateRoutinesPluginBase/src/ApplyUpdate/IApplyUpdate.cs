using NordaZa.UpdateRoutines.Plugin.Base.Configuration;

namespace NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate
{
    /// <summary>
    /// An update routine that NordaZa loads from NordaZa.UpdateRoutines.dll.
    /// </summary>
    public interface IApplyUpdate
    {
        void Init(UpdateConfiguration configuration);
        bool CanApplyUpdate();
        void ApplyUpdate();
    }
}

namespace PrinoTia
{
    /// <summary>
    /// What happened to a view model in <see cref="PrinoTiaVMContainer"/>.
    /// </summary>
    public enum ViewModelEventEnum
    {
        Added,
        Removed
    }
}

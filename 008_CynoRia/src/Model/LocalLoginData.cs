using System.Collections.Generic;

namespace CynoRia.Model;

/// <summary>
/// Content of the ".loginData" file: one entry per AppId.
/// </summary>
public class LocalLoginData
{
    public List<LocalLoginInformation> Entries { get; set; } = new List<LocalLoginInformation>();
}

/*
 * Combinable version flags; All covers SameMajor, Newer and Older, not ExactSame or Custom.
 */
using System;

namespace MinoDor.Model.Enums
{
    [Flags]
    public enum VersionCompatibility
    {
        SameMajor = 0b_0000_0001,
        Newer = 0b_0000_0010,
        ExactSame = 0b_0000_0100,
        Older = 0b_0000_1000,
        Custom = 0b_0001_0000,
        All = SameMajor | Newer | Older,
    }
}

/*
 * Immutable message holding one ApplicationType value, fixed when it is constructed.
 */
using AlbeLix.Models.Enums;

namespace MinoDor.Model.Messages
{
    public sealed class ApplicationTypeChanged
    {
        public ApplicationType Type { get; }
        public ApplicationTypeChanged(ApplicationType type)
        {
            Type = type;
        }
    }
}

using System.Globalization;
using AlbeLix.Converters;

namespace AbUpdate.Model.Helpers
{
    /// <summary>
    /// A byte count that prints itself readable ("1.5 MB"), as the app's byte converter does.
    /// </summary>
    public readonly struct ByteSize
    {
        public ByteSize(long bytes)
        {
            Bytes = bytes;
        }

        public long Bytes { get; }

        public static ByteSize FromBytes(long bytes) => new ByteSize(bytes);

        public override string ToString() =>
            (string)new ByteLongToReadableStringConverter().Convert(Bytes, typeof(string), null, CultureInfo.CurrentCulture);
    }
}

/*
 * Converts between nullable byte arrays and protobuf ByteString, turning null into an empty value
 * in both directions.
 */
using AutoMapper;
using Google.Protobuf;

namespace ixraren.interactions.am.module.mapper.converters;

internal class BytesBlobConverter : IValueConverter<byte[]?, ByteString>, IValueConverter<ByteString?, byte[]>
{
    public ByteString Convert(byte[]? sourceMember, ResolutionContext context)
    {
        return sourceMember == null ? ByteString.Empty : ByteString.CopyFrom(sourceMember);
    }

    public byte[] Convert(ByteString? sourceMember, ResolutionContext context)
    {
        // A null or empty ByteString both yield a new empty array, so callers never receive null.
        return sourceMember == null || sourceMember.IsEmpty ? [] : sourceMember.ToByteArray();
    }
}

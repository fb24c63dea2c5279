/*
 * Converts image bytes between plain arrays and protobuf ByteString for AutoMapper value
 * conversion. In both classes the array-to-ByteString direction resizes the image through the
 * injected converter before copying, and the reverse direction returns the bytes unchanged. The
 * two classes differ only in the arguments they pass to Resize.
 */
using AutoMapper;
using Google.Protobuf;
using System;
using ixraren.lib.draw.module.service;

namespace ixraren.interactions.am.module.mapper.converters
{
    internal class BlobConverter :
        IValueConverter<byte[], ByteString>,
        IValueConverter<ByteString, byte[]>
    {
        readonly IImageConverter _imageConverter;

        public BlobConverter(IImageConverter imageConverter)
        {
            _imageConverter = imageConverter;
        }

        public ByteString Convert(byte[] sourceMember, ResolutionContext context)
        {
            // An empty array skips resizing and maps to the shared empty ByteString.
            if (sourceMember.Length == 0)
                return ByteString.Empty;
            else return ByteString.CopyFrom(_imageConverter.Resize(sourceMember));
        }

        public byte[] Convert(ByteString sourceMember, ResolutionContext context)
            => System.Convert.FromBase64String(sourceMember.ToBase64());
    }

    internal class BlobConverterEx :
        IValueConverter<byte[], ByteString>,
        IValueConverter<ByteString, byte[]>
    {
        readonly IImageConverter _imageConverter;

        public BlobConverterEx(IImageConverter imageConverter)
        {
            _imageConverter = imageConverter;
        }

        public ByteString Convert(byte[] sourceMember, ResolutionContext context)
        {
            if (sourceMember.Length == 0)
                return ByteString.Empty;
            else return ByteString.CopyFrom(_imageConverter.Resize(sourceMember, 350, 350));
        }

        public byte[] Convert(ByteString sourceMember, ResolutionContext context)
            => System.Convert.FromBase64String(sourceMember.ToBase64());
    }
}

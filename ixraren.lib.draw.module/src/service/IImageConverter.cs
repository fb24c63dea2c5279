/*
 * Declares resize-and-encode operations in async and sync forms, taking either explicit dimensions
 * or the configured defaults.
 */
using ixraren.lib.draw.module.model;

namespace ixraren.lib.draw.module.service;

public interface IImageConverter
{
    ValueTask<byte[]> Resize(byte[] data, uint targetX, uint targetY, ImageFormatsResult imageFormat, CancellationToken token);
    ValueTask<byte[]> Resize(byte[] data, CancellationToken token);
    byte[] Resize(byte[] data);
    byte[] Resize(byte[] data, uint targetX, uint targetY);
}

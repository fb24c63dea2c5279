/*
 * Resolves the image converter from the draw module's service registration and resizes a 40 by 20
 * PNG to width 20 with height 0. The expected 20 by 10 JPEG shows that a zero height is derived
 * from the aspect ratio, 40 * 20 / 40 / 2 = 10, and that the result is encoded in the requested
 * format rather than the source's.
 */
using ImageMagick;
using ixraren.lib.draw.module;
using ixraren.lib.draw.module.model;
using ixraren.lib.draw.module.service;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.Lib;

public class ImageConverterTests
{
    [Fact]
    public async Task Resize_KeepsAspectRatio_AndEncodesTheAskedFormat()
    {
        var services = new ServiceCollection().AddLogging();
        services.ConfigureServices(new ConfigurationBuilder().Build());
        var converter = services.BuildServiceProvider().GetRequiredService<IImageConverter>();
        using var source = new MagickImage(MagickColors.Red, 40, 20) { Format = MagickFormat.Png };

        var result = await converter.Resize(source.ToByteArray(), 20, 0, ImageFormatsResult.Jpg, default);

        var info = new MagickImageInfo(result);
        Assert.Equal((20u, 10u, MagickFormat.Jpeg), (info.Width, info.Height, info.Format));
    }
}

/*
 * Decodes image bytes with Magick.NET, resizes the image and re-encodes it in a chosen format. The
 * size and format from ConvertOptions are copied once into an ImageSettings value in the
 * constructor, and the overloads without size arguments use that copy. Each overload passes both
 * dimensions to Resize when both are nonzero, and otherwise resizes by a geometry that keeps the
 * aspect ratio. The async forms yield first, so the caller gets control back before decoding
 * starts.
 */
using ixraren.lib.draw.module.model;
using ixraren.lib.draw.module.model.options;
using ImageMagick;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ixraren.lib.draw.module.service.impl;

/// <summary>
/// Format name plus target width and height, copied from the options.
/// </summary>
internal readonly record struct ImageSettings(string Format, uint TargetX, uint TargetY);

internal class ImageConverter : IImageConverter
{
    private readonly ILogger _logger;

    private readonly IOptions<ConvertOptions> _options;

    /// <summary>
    /// Read once in the constructor, so option values seen later never reach this instance.
    /// </summary>
    private ImageSettings _imageSettings;
    
    public ImageConverter(ILogger<ImageConverter> logger, IOptions<ConvertOptions> options)
    {
        _logger = logger;
        _options = options;
        _imageSettings = new ImageSettings(options.Value.ResultFormat, options.Value.TargetX, options.Value.TargetY);
    }

    public async ValueTask<byte[]> Resize(byte[] data, uint targetX, uint targetY, ImageFormatsResult imageFormat, CancellationToken token)
    {
        // Returns to the caller first; all decoding and resizing happen in the continuation.
        await Task.Yield();
        
        using MagickImage image = new(data);
        
        if( targetX > 0 && targetY > 0)
            image.Resize(targetX, targetY);
        else
        {
            // A zero side is left to Magick to derive from the aspect ratio; for example (0, 600)
            // on a 1600x1200 image gives 800x600.
            var geometry = new MagickGeometry(targetX, targetY)
            {
                IgnoreAspectRatio = false,
            };
            
            image.Resize(geometry);
        }

        // Cancellation is checked only after the resize, so a cancel arriving mid-resize still
        // waits for it but skips encoding.
        token.ThrowIfCancellationRequested();

        var magickFormat = ToMagickFormat(imageFormat);
        
        return image.ToByteArray(magickFormat);
    }

    public async ValueTask<byte[]> Resize(byte[] data, CancellationToken token)
    {
        await Task.Yield();
        
        using MagickImage image = new(data);
        
        if( _imageSettings.TargetX > 0 && _imageSettings.TargetY > 0)
            image.Resize(_imageSettings.TargetX, _imageSettings.TargetY);
        else
        {
            // Without both configured dimensions, a single configured side is ignored and the
            // height becomes 800; a 1000x2000 image becomes 400x800.
            var geometry = new MagickGeometry(0, 800)
            {
                IgnoreAspectRatio = false,
            };
            
            image.Resize(geometry);
        }

        token.ThrowIfCancellationRequested();

        var magickFormat = ToMagickFormat(_imageSettings.Format);
        
        return image.ToByteArray(magickFormat);
    }

    public byte[] Resize(byte[] data)
    {
        using MagickImage image = new(data);
        
        if( _imageSettings.TargetX > 0 && _imageSettings.TargetY > 0)
            image.Resize(_imageSettings.TargetX, _imageSettings.TargetY);
        else
        {
            var geometry = new MagickGeometry(0, 800)
            {
                IgnoreAspectRatio = false,
            };
            
            image.Resize(geometry);
        }

        var magickFormat = ToMagickFormat(_imageSettings.Format);
        
        return image.ToByteArray(magickFormat);
    }

    public byte[] Resize(byte[] data, uint targetX, uint targetY)
    {
        using MagickImage image = new(data);
        
        if( targetX > 0 && targetY > 0)
            image.Resize(targetX, targetY);
        else
        {
            var geometry = new MagickGeometry(targetX, targetY)
            {
                IgnoreAspectRatio = false,
            };
            
            image.Resize(geometry);
        }
     
        // This overload takes no format argument, so it encodes in the configured format.
        var magickFormat = ToMagickFormat(_imageSettings.Format);
        
        return image.ToByteArray(magickFormat);
    }
    
    /// <summary>
    /// Matches exact lowercase names only; any other string, such as "JPG" or null, falls back to
    /// WebP.
    /// </summary>
    private MagickFormat ToMagickFormat(string format) => format switch
    {
        "jpg" => MagickFormat.Jpg,
        "webp" => MagickFormat.WebP,
        "png" => MagickFormat.Png,
        _ => MagickFormat.WebP,
    };
    
    /// <summary>
    /// Enum values outside the three named members, cast from integers, fall back to WebP.
    /// </summary>
    private MagickFormat ToMagickFormat(ImageFormatsResult format) => format switch
    {
        ImageFormatsResult.Jpg => MagickFormat.Jpg,
        ImageFormatsResult.Webp => MagickFormat.WebP,
        ImageFormatsResult.Png => MagickFormat.Png,
        _ => MagickFormat.WebP,
    };
}

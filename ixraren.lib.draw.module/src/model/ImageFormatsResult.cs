/*
 * Lists the output formats a caller can request from the converter.
 */
namespace ixraren.lib.draw.module.model;

public enum ImageFormatsResult
{
    Jpg,
    Webp,
    Png
}

/*
 * Holds the converter's bound settings: target width and height, an output format name, and an
 * array of override entries.
 */
namespace ixraren.lib.draw.module.model.options;using System.Collections.Generic;
public struct Overrides
{
    public string Asm { get; init; }
    public uint TargetX { get; init; }
    public uint TargetY { get; init; }
    public string ResultFormat { get; init; }
}

public class ConvertOptions
{
    public uint TargetX { get; init; }

    public uint TargetY { get; init; }
    
    /// <summary>
    /// Only the names jpg, webp and png select a format in the converter; any other name also
    /// produces WebP.
    /// </summary>
    public string ResultFormat { get; init; } = "webp";
    
    public Overrides[] Overrides { get; init; } = [];
}

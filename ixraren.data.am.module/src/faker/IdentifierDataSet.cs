/*
 * Supplies identifier codes to Bogus: the Identifier() extension gets or creates one
 * IdentifierDataSet held in the faker's context and asks it for the next value. That value comes
 * back as a new data set holding a type, a size and a hex code.
 */
using Bogus;
using Bogus.Premium;

namespace ixraren.data.am.module.faker;

internal record struct IdentifierType(int Type, int Size);

internal class IdentifierDataSet : DataSet
{
    private static readonly IdentifierType[] _identifierTypes = [
        new IdentifierType(1, 3),
        new IdentifierType(2, 4),
        new IdentifierType(3, 4),
        new IdentifierType(4, 7),
        new IdentifierType(5, 8),
        new IdentifierType(20, 2)
    ];

    /// <summary>
    /// Static, so one counter is shared by every data set and faker in the process.
    /// </summary>
    private static ulong _code = 0;
    
    public int Type { get; private set; }
    public int Size { get; private set; }
    public string Code { get; private set; } = "";
    
    public IdentifierDataSet NextIdentifier()
    {
        var type = _identifierTypes[0];

        Interlocked.Increment(ref _code);

        // On a little-endian machine the low bytes come first, so counter 1 with size 3 gives the
        // code "010000".
        var code = BitConverter
            .GetBytes(_code)
            .Take(type.Size)
            .ToArray();
        
        var result = new IdentifierDataSet();
        result.Type = type.Type;
        result.Size = type.Size;
        result.Code = string.Join("", code.Select(b => b.ToString("X2")));
     
       return result;
    }
}

internal static class IdentifierExtensions
{
    public static IdentifierDataSet Identifier(this Faker faker)
    {
        return Bogus.Premium.ContextHelper.GetOrSet(faker, () => new IdentifierDataSet()).NextIdentifier();
    }
}

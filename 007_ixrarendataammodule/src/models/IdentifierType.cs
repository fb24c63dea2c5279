namespace ixraren.data.am.module.models;

/// <summary>
/// Identifier kinds; the values equal the numbers stored in Identifier.Type.
/// </summary>
public enum IdentifierType
{
    Undefined = 0,
    Wiegand26 = 1,
    Wiegand32 = 2,
    Mifare4 = 3,
    Mifare7 = 4,
    Mifare8 = 5,
    TouchMemory = 20,
    Pin = 21
}

public enum PassageMode
{
    Undefined = 0
}

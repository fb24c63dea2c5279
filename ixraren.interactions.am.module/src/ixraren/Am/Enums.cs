/*
 * Declares the protobuf enums of the Ixraren.Am package as C# enums. Each member's OriginalName
 * attribute holds the proto name for that value, which protobuf reflection and JSON formatting use
 * in place of the C# member name.
 */
using Google.Protobuf.Reflection;

namespace Ixraren.Am;

public enum BiometricConstraints
{
    /// <summary>
    /// The zero member is what an unset proto3 enum field reads as, so zero means no constraint was
    /// given.
    /// </summary>
    [OriginalName("UNDEFINED_BIOMETRIC_DATA")] UndefinedBiometricData = 0,
    [OriginalName("FINGERPRINT")] Fingerprint = 1,
    [OriginalName("PALM")] Palm = 2,
    [OriginalName("FACE")] Face = 3,
    [OriginalName("PHOTO")] Photo = 4,
}

public enum CardTypeConstraints
{
    [OriginalName("UNDEFINED_CARD_TYPE")] UndefinedCardType = 0,
    [OriginalName("EMPLOYEE_CARD")] EmployeeCard = 1,
    [OriginalName("GUEST_CARD")] GuestCard = 2,
    [OriginalName("ADMINISTRATOR_CARD")] AdministratorCard = 3,
}

public enum FieldNumericComparator
{
    [OriginalName("UNDEFINED_NUMERIC")] UndefinedNumeric = 0,
    [OriginalName("EQUALS")] Equals = 1,
    [OriginalName("LESS")] Less = 2,
    [OriginalName("MORE")] More = 3,
}

public enum FieldStringComparator
{
    [OriginalName("UNDEFINED_STRING")] UndefinedString = 0,
    [OriginalName("CONTAINS")] Contains = 1,
    [OriginalName("MATCHES")] Matches = 2,
    [OriginalName("STARTS_WITH")] StartsWith = 3,
    [OriginalName("ENDS_WITH")] EndsWith = 4,
}

public enum IdentifierType
{
    [OriginalName("UNDEFINED_ID_TYPE")] UndefinedIdType = 0,
    /// <summary>
    /// The values are not contiguous: after Mifare8 at 5 they jump to 20 and 21, so code must not
    /// assume a dense range.
    /// </summary>
    [OriginalName("Wiegand26")] Wiegand26 = 1,
    [OriginalName("Wiegand32")] Wiegand32 = 2,
    [OriginalName("Mifare4")] Mifare4 = 3,
    [OriginalName("Mifare7")] Mifare7 = 4,
    [OriginalName("Mifare8")] Mifare8 = 5,
    [OriginalName("TouchMemory")] TouchMemory = 20,
    [OriginalName("Pin")] Pin = 21,
}

/// <summary>
/// With a single member, every valid value of this type is zero.
/// </summary>
public enum NullValue
{
    [OriginalName("NULL_VALUE")] NullValue = 0,
}

public enum PersonTypeConstraints
{
    [OriginalName("UNDEFINED_PERSON_TYPE")] UndefinedPersonType = 0,
    [OriginalName("EMPLOYEE")] Employee = 1,
    [OriginalName("GUEST")] Guest = 2,
    [OriginalName("ADMINISTRATOR")] Administrator = 3,
}

public enum SortingDirection
{
    /// <summary>
    /// Asc is zero, so a request that leaves the direction unset sorts ascending.
    /// </summary>
    [OriginalName("ASC")] Asc = 0,
    [OriginalName("DESC")] Desc = 1,
}

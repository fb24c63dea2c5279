/*
 * Shared base for the identifier validators: one method checks that a code's length matches the
 * byte size its type requires, and the other builds the matching error text. Subclasses call
 * BeValidByType inside a Must rule and GetErrorMessage in that rule's WithMessage, so both
 * switches must list the same type numbers.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public abstract class IdentifierCommonValidator<T> : AbstractValidator<T> where T : class
{
    protected bool BeValidByType(Identifier identifier)
    {
        // A null code becomes empty and surrounding spaces are dropped before measuring, so type 1
        // with code " a1b2c3 " gives length 6 and passes only when Size is 3.
        var code = (identifier.Code ?? "").Trim().ToUpper();
        var len = code.Length;

        // Two hex chars make one byte, so length is twice Size; type 21 only needs digits, so an
        // empty code passes it, and unknown types always pass.
        return identifier.Type switch
        {
            1 => len == 6 && identifier.Size == 3, // WIEGAND26
            2 => len == 8 && identifier.Size == 4, // WIEGAND32
            3 => len == 8 && identifier.Size == 4, // MIFARE4
            4 => len == 14 && identifier.Size == 7, // MIFARE7
            5 => len == 16 && identifier.Size == 8, // MIFARE8
            20 => len == 4 && identifier.Size == 2, // TOUCH MEMORY
            21 => code.All(char.IsDigit), // Pin
            _ => true,
        };
    }

    protected string GetErrorMessage(Identifier identifier)
    {
        var len = (identifier.Code ?? "").Trim().Length;
        
        return identifier.Type switch
        {
            1 => $"Wiegand26: expected 6 hex chars, got {len}, Size must be 3 bytes",
            2 => $"Wiegand32: expected 8 hex chars, got {len}, Size must be 4 bytes",
            3 => $"Mifare 4-byte: expected 8 hex chars, got {len}, Size must be 4 bytes",
            4 => $"Mifare 7-byte: expected 14 hex chars, got {len}, Size must be 7 bytes",
            5 => $"Mifare 8-byte: expected 16 hex chars, got {len}, Size must be 8 bytes",
            20 => $"TouchMemory: expected 4 hex chars, got {len}, Size must be 2 bytes",
            21 => $"Pin: must be digits, got {len} chars",
            _ => "Invalid identifier format",
        };
    }
}

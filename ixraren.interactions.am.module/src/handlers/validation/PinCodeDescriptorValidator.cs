/*
 * Validates a pin code descriptor: the code must be non-empty and made only of digits, so "0123"
 * passes and "12a" fails.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class PinCodeDescriptorValidator : AbstractValidator<PinCodeDescriptor>
{
    public PinCodeDescriptorValidator()
    {
        RuleFor(x => x.Code)
            .NotEmpty().WithMessage("Pin code is required")
            .Matches(@"^\d+$").WithMessage("Pin code must contain only digits");
    }
}

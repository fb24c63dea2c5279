/*
 * Validates a full person descriptor with the same surname and optional email rules as the variant
 * without links, then runs each identifier, pin code and vehicle through its nested validator.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class PersonDescriptorValidator : AbstractValidator<PersonDescriptor>
{
    public PersonDescriptorValidator()
    {
        RuleFor(person => person.Surname)
            .NotEmpty().WithMessage("Surname is required")
            .Length(1, 100).WithMessage("Surname must be between 1 and 100 characters");

        // AspNetCoreCompatible mode only needs a single @ that is neither first nor last, so "a@b"
        // passes.
        RuleFor(person => person.Email)
            .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
            .WithMessage("Invalid email format")
            .Unless(person => string.IsNullOrEmpty(person.Email));

        RuleForEach(identifiers => identifiers.Identifiers)
            .SetValidator(new IdentifierDescriptorValidator());

        RuleForEach(pincodes => pincodes.PinCodes)
            .SetValidator(new PinCodeDescriptorValidator());

        RuleForEach(vehicles => vehicles.Vehicles)
            .SetValidator(new VehicleDescriptorValidator());
    }
}

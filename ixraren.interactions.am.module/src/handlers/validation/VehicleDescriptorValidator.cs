/*
 * Requires a vehicle name of 1 to 100 characters and a non-empty license plate, whose length and
 * format are not checked.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class VehicleDescriptorValidator : AbstractValidator<VehicleDescriptor>
{
    public VehicleDescriptorValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty().WithMessage("Vehicle name is required")
            .Length(1, 100).WithMessage("Vehicle name must be 1-100 characters");

        RuleFor(x => x.LicensePlate)
            .NotEmpty().WithMessage("License plate is required");
    }
}

/*
 * Declares no rules, so every property value descriptor passes validation.
 */
using Ixraren.Am;
using FluentValidation;

namespace ixraren.interactions.am.module.handlers.validation;

public class PropertyValueDescriptorValidator : AbstractValidator<PropertyValueDescriptor> { }

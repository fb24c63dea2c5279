/*
 * Carries a single page token as the result of a binding filter.
 */
namespace ixraren.data.am.module.models;

public record struct BindingFilterOutput(PageToken Token);

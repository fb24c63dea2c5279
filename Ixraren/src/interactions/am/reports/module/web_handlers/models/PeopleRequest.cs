/*
 * Request body holding person IDs, a time range and paging values.
 */
using Microsoft.AspNetCore.Mvc;

namespace ixraren.interactions.am.reports.module.web_handlers.models;

public record struct PeopleRequest(
    Guid[] PersonIDS,
    DateTime From,
    DateTime To,
    int Offset,
    int Size
);

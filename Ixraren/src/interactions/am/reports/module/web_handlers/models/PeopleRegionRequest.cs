/*
 * Request body holding person IDs, one region, a time range and paging values.
 */
using Microsoft.AspNetCore.Mvc;

namespace ixraren.interactions.am.reports.module.web_handlers.models;

public record struct PeopleRegionRequest(
    Guid[] PersonIDS, 
    Guid RegionId,
    DateTime From, 
    DateTime To,
    int Offset, 
    int Size
);

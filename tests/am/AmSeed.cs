/*
 * Static helpers that create one department, person or region through the AM gRPC services on the
 * given channel and return the new entity's Id string, so tests can seed data in a single call.
 */
using Grpc.Net.Client;
using Ixraren.Am;

namespace Tests.Am;

/// <summary>Data the AM jobs need, created through the AM services.</summary>
public static class AmSeed
{
    public static async Task<string> Department(GrpcChannel channel, string name) =>
        (await new DepartmentManagement.DepartmentManagementClient(channel)
            .CreateDepartmentsAsync(new() { Department = new() { Name = name } })).Department.Id;

    /// <summary>
    /// The surname is built from the name, so "Ann" gives "Annson". departmentId must name an
    /// existing department, or the create fails.
    /// </summary>
    public static async Task<string> Person(GrpcChannel channel, string departmentId, string name) =>
        (await new PeopleManagement.PeopleManagementClient(channel)
            .CreatePeopleAsync(new() { Person = new() { Name = name, Surname = name + "son", DepartmentId = departmentId } })).Person.Id;

    public static async Task<string> Region(GrpcChannel channel, string name) =>
        (await new RegionManagement.RegionManagementClient(channel).CreateRegionsAsync(new() { Region = new() { Name = name } })).Region.Id;
}

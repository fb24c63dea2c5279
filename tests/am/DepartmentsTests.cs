/*
 * Tests the department service of a shared AmHost. A root department with a child is updated by
 * packets that add and remove access levels, people and property values, and root is then deleted
 * along with its child. A property schema is inserted straight into department_property_schemas
 * through am.Insert, and its returned Guid names the schema in a PropertyValueDescriptor. The
 * second test checks the status codes for an empty create, an unknown id and a failed delete.
 */
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

public class DepartmentsTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task Departments_CreateGetListUpdateDelete()
    {
        var client = new DepartmentManagement.DepartmentManagementClient(am.Host.Channel);
        var root = (await client.CreateDepartmentsAsync(new() { Department = new() { Name = "Root" } })).Department;
        // DepartmentId makes this department a child of root, and Get reports it back in
        // DepartmentId.
        var child = (await client.CreateDepartmentsAsync(new() { Department = new() { Name = "Child", DepartmentId = root.Id } })).Department;
        Assert.Equal("Root", (await client.GetDepartmentsAsync(new() { Id = root.Id })).Department.Name);
        Assert.Equal(root.Id, (await client.GetDepartmentsAsync(new() { Id = child.Id })).Department.DepartmentId);

        var level = (await new LevelsManagement.LevelsManagementClient(am.Host.Channel)
            .CreateLevelsAsync(new() { AccessLevel = new() { Name = "Level" } })).AccessLevel;
        var schemeId = await am.Insert("INSERT INTO department_property_schemas (id, property_id, friendly_name, value_type, readonly, internal) VALUES (@id, 'code', 'Code', 'string', false, false)");
        // One packet renames root and adds a level, two new people and a property value.
        var packet = new UpdateDepartmentsRequest.Types.DepartmentUpdatePacket
        {
            Department = new() { Id = root.Id, Name = "Root 2" },
            Added = new()
            {
                AccessLevels = { level },
                People = { new PersonDescriptor { Name = "Ann", Surname = "Lee" }, new PersonDescriptor { Name = "Bob", Surname = "Ray" } },
                ExtendedParams = { new PropertyValueDescriptor { PropertySchemaId = schemeId.ToString(), ValueString = "R-1" } },
            },
        };
        var updated = await client.UpdateDepartmentsAsync(new() { DepartmentPackets = { packet } });
        Assert.Equal("Root 2", Assert.Single(updated.Departments).Name);

        var got = (await client.GetDepartmentsAsync(new() { Id = root.Id })).Department;
        Assert.Equal(level.Id, Assert.Single(got.AccessLevels).Id);
        // The people added without a DepartmentId are read back under root.
        Assert.Equal(["Ann", "Bob"], got.People.Select(p => p.Name).Order());
        Assert.Equal("R-1", Assert.Single(got.ExtendedParams).ValueString);
        // Departments lists the child created under root.
        Assert.Equal(child.Id, Assert.Single(got.Departments).Id);

        // With IncludeDepartments only root comes back at the top level, with the child under it.
        // Without includes both departments are listed, and the count of 2 holds only while this
        // class's shared host has no other departments.
        var list = await client.ListDepartmentsAsync(new() { Includes = new() { IncludeDepartments = true } });
        Assert.Equal(root.Id, Assert.Single(list.Departments).Id);
        Assert.Equal(2, (await client.ListDepartmentsAsync(new())).Departments.Count);

        // Removing a level, a person and the property value by the same packet shape.
        packet = new() { Guid = root.Id, Removed = new() { AccessLevels = { level }, People = { got.People[0] }, ExtendedParams = { got.ExtendedParams } } };
        await client.UpdateDepartmentsAsync(new() { DepartmentPackets = { packet } });
        got = (await client.GetDepartmentsAsync(new() { Id = root.Id })).Department;
        Assert.Empty(got.AccessLevels);
        // One of the two people remains after the removal.
        Assert.Single(got.People);
        Assert.Empty(got.ExtendedParams);

        // A rename beside the removal of a level the department no longer holds is refused whole.
        packet = new() { Department = new() { Id = root.Id, Name = "Root 3" }, Removed = new() { AccessLevels = { level } } };
        var refused = await Assert.ThrowsAsync<RpcException>(async () => await client.UpdateDepartmentsAsync(new() { DepartmentPackets = { packet } }));
        // The level is no longer linked, which gives NotFound, and the next assertion shows the
        // rename was not kept either.
        Assert.Equal(StatusCode.NotFound, refused.StatusCode);
        Assert.Equal("Root 2", (await client.GetDepartmentsAsync(new() { Id = root.Id })).Department.Name);
        // A packet with one collection only.
        packet = new() { Guid = root.Id, Added = new() { AccessLevels = { level } } };
        await client.UpdateDepartmentsAsync(new() { DepartmentPackets = { packet } });
        Assert.Equal(level.Id, Assert.Single((await client.GetDepartmentsAsync(new() { Id = root.Id })).Department.AccessLevels).Id);

        var deleted = await client.DeleteDepartmentsAsync(new() { Ids = { root.Id } });
        Assert.Equal(root.Id, Assert.Single(deleted.Departments).Id);
        // Deleting root also makes the child NotFound.
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetDepartmentsAsync(new() { Id = child.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
    }

    [Fact]
    public async Task Departments_Mistakes()
    {
        var client = new DepartmentManagement.DepartmentManagementClient(am.Host.Channel);
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.CreateDepartmentsAsync(new() { Department = new() }));
        Assert.Equal(StatusCode.InvalidArgument, e.StatusCode);
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetDepartmentsAsync(new() { Id = Guid.NewGuid().ToString() }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
        // A failed delete gets the handler's own answer.
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.DeleteDepartmentsAsync(new() { Ids = { Guid.NewGuid().ToString() } }));
        // The assertion checks both the code and the detail text.
        Assert.Equal((StatusCode.Internal, "Update department failed"), (e.StatusCode, e.Status.Detail));
    }
}

/*
 * Runs the people rpcs end to end on one AM database. The test creates six people split over two
 * departments and reads one back. It fetches them in batches through GetPeopleEx and lists them
 * with department, string and numeric filters. It streams them, then updates a person's surname,
 * level links and an extended parameter before removing them again. Finally it deletes two people
 * and checks the NotFound, InvalidArgument and Internal answers for a missing id, a missing
 * surname and an unknown department.
 */
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

public class PeopleTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task People_CreateGetListStreamUpdateDelete()
    {
        var client = new PeopleManagement.PeopleManagementClient(am.Host.Channel);
        var departments = new DepartmentManagement.DepartmentManagementClient(am.Host.Channel);
        var department = (await departments.CreateDepartmentsAsync(new() { Department = new() { Name = "Staff" } })).Department;
        var guests = (await departments.CreateDepartmentsAsync(new() { Department = new() { Name = "Guests" } })).Department;
        // BeginTime is a fixed UTC timestamp so the round trip can be compared exactly.
        var begin = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        var people = new List<PersonDescriptor>();
        // Indices 0 to 3 go to the first department and 4 to 5 to the second, which the department
        // filter below relies on.
        for (var i = 0; i < 6; i++)
            people.Add((await client.CreatePeopleAsync(new() { Person = new()
            {
                Name = $"P{i}", Surname = "Doe", Email = $"p{i}@example.org", PersonnelNumber = $"N{i}", BeginTime = begin,
                DepartmentId = i < 4 ? department.Id : guests.Id,
            } })).Person);

        var got = (await client.GetPeopleAsync(new() { Id = people[1].Id })).Person;
        Assert.Equal(("P1", "Doe", "p1@example.org", "N1", department.Id, begin), (got.Name, got.Surname, got.Email, got.PersonnelNumber, got.DepartmentId, got.BeginTime));

        // GetPeopleEx answers 5 people per message.
        var ex = new List<GetPeopleExResponse>();
        using (var call = client.GetPeopleEx(new() { Ids = { people.Select(p => p.Id) } }))
            await foreach (var r in call.ResponseStream.ReadAllAsync()) ex.Add(r);
        // Six ids make one full message of five and a remainder of one, hence [5, 1].
        Assert.Equal([5, 1], ex.Select(r => r.People.Count));
        // Sorted ids are compared, so every person must arrive exactly once across the messages.
        Assert.Equal(people.Select(p => p.Id).Order(), ex.SelectMany(r => r.People).Select(p => p.Id).Order());

        var list = await client.ListPeopleAsync(new() { Includes = new() { IncludeDepartment = true }, DepartmentFilter = new() { DepartmentId = department.Id } });
        // Only the four people placed in the first department pass the department filter.
        Assert.Equal(["P0", "P1", "P2", "P3"], list.People.Select(p => p.Name).Order());
        // A string group and a numeric group each narrow the list.
        var byName = new FilterConstraint { StringGroup = new() { And = { new StringConstraint { Id = "Name", Value = "P2", Comparator = FieldStringComparator.StartsWith } } } };
        // The threshold is the highest serial id among the first four people. "More" then keeps
        // only the last two created, so the assertion holds only if serial ids grow in creation
        // order.
        var bySerial = new FilterConstraint { NumericGroup = new() { And = { new NumericConstraint { Id = "SerialId", Value = list.People.Max(p => p.SerialId), Comparator = FieldNumericComparator.More } } } };
        // StartsWith "P2" matches exactly one of P0 to P5.
        Assert.Equal(["P2"], (await client.ListPeopleAsync(new() { GroupFilter = new() { FilterConstraint = { byName } } })).People.Select(p => p.Name));
        Assert.Equal(["P4", "P5"], (await client.ListPeopleAsync(new() { GroupFilter = new() { FilterConstraint = { bySerial } } })).People.Select(p => p.Name).Order());
        var streamed = new List<PersonDescriptor>();
        // With a page size of 4, the six people arrive over several messages; they are gathered
        // and compared as a set.
        using (var call = client.StreamPeople(new() { Token = new() { PageSize = 4 } }))
            await foreach (var r in call.ResponseStream.ReadAllAsync()) streamed.AddRange(r.People);
        Assert.Equal(people.Select(p => p.Id).Order(), streamed.Select(p => p.Id).Order());

        var level = (await new LevelsManagement.LevelsManagementClient(am.Host.Channel)
            .CreateLevelsAsync(new() { AccessLevel = new() { Name = "Staff" } })).AccessLevel;
        // The property scheme is written straight to the database with int value type, and its id
        // ties the extended parameter below to it.
        var schemeId = await am.Insert("INSERT INTO person_property_schemas (id, property_id, friendly_name, value_type, readonly, internal) VALUES (@id, 'badge', 'Badge', 'int', false, false)");
        // A packet carrying a full Person replaces the person's fields, and its Added part links a
        // level and sets the extended parameter to 7 in the same update.
        var packet = new UpdatePeopleRequest.Types.PersonUpdatePacket
        {
            Person = new() { Id = got.Id, Name = "P1", Surname = "Smith", DepartmentId = department.Id },
            Added = new() { AccessLevels = { level }, ExtendedParams = { new PropertyValueDescriptor { PropertySchemaId = schemeId.ToString(), ValueInt32 = 7 } } },
        };
        var updated = await client.UpdatePeopleAsync(new() { PersonPackets = { packet } });
        // The update response returns the person as changed, so the new surname is visible without
        // a separate get.
        Assert.Equal("Smith", Assert.Single(updated.People).Surname);
        got = (await client.GetPeopleAsync(new() { Id = got.Id })).Person;
        Assert.Equal("Smith", got.Surname);
        Assert.Equal(level.Id, Assert.Single(got.AccessLevels).Id);
        Assert.Equal(7, Assert.Single(got.ExtendedParams).ValueInt32);

        // The removal packet names the person only by Guid, and passes back the stored extended
        // parameters exactly as the get returned them.
        packet = new() { Guid = got.Id, Removed = new() { AccessLevels = { level }, ExtendedParams = { got.ExtendedParams } } };
        Assert.Equal(got.Id, Assert.Single((await client.UpdatePeopleAsync(new() { PersonPackets = { packet } })).People).Id);
        got = (await client.GetPeopleAsync(new() { Id = got.Id })).Person;
        Assert.Empty(got.AccessLevels);
        Assert.Empty(got.ExtendedParams);

        // A rename beside the removal of a level the person no longer holds is refused whole.
        packet = new() { Person = new() { Id = got.Id, Name = "P1", Surname = "Jones", DepartmentId = department.Id }, Removed = new() { AccessLevels = { level } } };
        var refused = await Assert.ThrowsAsync<RpcException>(async () => await client.UpdatePeopleAsync(new() { PersonPackets = { packet } }));
        // NotFound comes from the level that is no longer linked. The surname check that follows
        // shows the rename in the same packet was rolled back.
        Assert.Equal(StatusCode.NotFound, refused.StatusCode);
        Assert.Equal("Smith", (await client.GetPeopleAsync(new() { Id = got.Id })).Person.Surname);

        Assert.Equal(2, (await client.DeletePeopleAsync(new() { Ids = { people[0].Id, people[1].Id } })).People.Count);
        // Two of the six were deleted, so four remain in an unfiltered list.
        Assert.Equal(4, (await client.ListPeopleAsync(new())).People.Count);
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetPeopleAsync(new() { Id = people[0].Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.CreatePeopleAsync(new() { Person = new() { Name = "No surname" } }));
        // A person without a surname is rejected as InvalidArgument before anything is stored.
        Assert.Equal(StatusCode.InvalidArgument, e.StatusCode);
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.CreatePeopleAsync(new() { Person = new() { Name = "Lost", Surname = "Doe", DepartmentId = Guid.NewGuid().ToString() } }));
        // An unknown department id surfaces as Internal, not NotFound, unlike the missing-level
        // case above.
        Assert.Equal(StatusCode.Internal, e.StatusCode);
    }
}

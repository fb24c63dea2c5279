using ixraren.data.am.module;
using ixraren.data.am.module.models;
using ixraren.data.am.module.reports;
using ixraren.data.am.module.reports.models;
using ixraren.data.am.module.repositories.interfaces;
using ixraren.data.am.module.services;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Tests.AmData;

/// <summary>The AM data layer on PostgreSQL, on a database that am_migro made, through its registered services.</summary>
public class AmDataTests(AmDataFixture fixture) : IClassFixture<AmDataFixture>
{
    private readonly CancellationToken _ct = CancellationToken.None;

    /// <summary>Creates a department and its people in one transaction, as 004's interactors do.</summary>
    private async Task<(DepartmentOutput Department, PersonOutput[] People)> CreateDepartment(Guid? parentId,
        params PersonOutput[] people)
    {
        using var scope = fixture.Services.CreateScope();
        var repositories = scope.ServiceProvider.GetRequiredService<IRepositoriesCollection>();
        using var transaction = await repositories.RunTransaction(_ct);
        var created = await repositories.GetRepository<DepartmentOutput, DepartmentFilterOptions>()
            .Create(_ct, new DepartmentOutput { Name = $"department {Guid.NewGuid():N}", DepartmentId = parentId });
        Assert.Equal(ResultCode.Success, created.Success);
        var department = created.Value![0];
        if (people.Length != 0)
        {
            var result = await repositories.GetRepository<PersonOutput, PersonFilterOptions>()
                .Create(_ct, people.Select(x => x with { DepartmentId = department.Id }).ToArray());
            Assert.Equal(ResultCode.Success, result.Success);
            people = result.Value!;
        }
        await repositories.CommitTransaction(_ct);
        return (department, people);
    }

    private static PersonOutput Person(string name) => new() { Name = name, Surname = "Tester" };

    [Fact]
    public async Task Schema_has_every_column_of_both_contexts_with_its_nullability()
    {
        var columns = new HashSet<string>();
        await using (var connection = new NpgsqlConnection(fixture.ConnectionString))
        {
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand("SELECT table_name || '.' || column_name || ' ' || is_nullable " +
                "FROM information_schema.columns WHERE table_schema = 'public'", connection).ExecuteReaderAsync();
            while (await reader.ReadAsync()) columns.Add(reader.GetString(0));
        }

        using var scope = fixture.Services.CreateScope();
        var expected = new[] { "AmContext", "DynamicContext" }
            .Select(x => (DbContext)scope.ServiceProvider.GetRequiredService(
                typeof(DataServices).Assembly.GetType($"ixraren.data.am.module.db.{x}")!))
            .SelectMany(x => x.Model.GetEntityTypes())
            .SelectMany(e => e.GetProperties().Select(p => (Table: StoreObjectIdentifier.Table(e.GetTableName()!), Property: p)))
            .Select(x => $"{x.Table.Name}.{x.Property.GetColumnName(x.Table)} {(x.Property.IsColumnNullable(x.Table) ? "YES" : "NO")}");
        Assert.Empty(expected.Where(x => !columns.Contains(x)));
    }

    [Fact]
    public async Task Department_with_two_people_is_created_and_listed()
    {
        var (department, _) = await CreateDepartment(null, Person("Ann"), Person("Bob"));

        using var scope = fixture.Services.CreateScope();
        var listed = await scope.ServiceProvider.GetRequiredService<IRepositoriesCollection>()
            .GetRepository<DepartmentOutput, DepartmentFilterOptions>()
            .List(new DepartmentFilterOptions { Includes = new() { IncludePeople = true }, Token = new(0, 50) }, _ct);

        Assert.Equal(ResultCode.Success, listed.Success);
        var found = Assert.Single(listed.Value!, x => x.Id == department.Id);
        Assert.True(found.SerialId > 0);
        Assert.Equal(["Ann", "Bob"], found.People.Select(x => x.Name).Order());
        Assert.All(found.People, x => Assert.True(x.SerialId > 0 && x.DepartmentId == department.Id));
    }

    [Fact]
    public async Task Level_links_are_read_back_by_their_two_part_key()
    {
        var (department, people) = await CreateDepartment(null, Person("Dora"));
        using var scope = fixture.Services.CreateScope();
        var repositories = scope.ServiceProvider.GetRequiredService<IRepositoriesCollection>();
        var level = (await repositories.GetRepository<LevelOutput, LevelFilterOptions>().Create(_ct, new LevelOutput { Name = "links" })).Value![0].Id;
        var departmentLevels = repositories.GetRepository<DepartmentLevelOutput, BindingFilterOutput>();
        var personLevels = repositories.GetRepository<PersonLevelOutput, BindingFilterOutput>();
        await departmentLevels.Create(_ct, new DepartmentLevelOutput(department.Id, level));
        await personLevels.Create(_ct, new PersonLevelOutput(people[0].Id, level));

        var got = await departmentLevels.Get([new(department.Id, level), new(department.Id, Guid.NewGuid())], _ct);
        Assert.Equal(new DepartmentLevelOutput(department.Id, level), Assert.Single(got.Value!));
        var gotPerson = await personLevels.Get([new(people[0].Id, level), new(Guid.NewGuid(), level)], _ct);
        Assert.Equal(new PersonLevelOutput(people[0].Id, level), Assert.Single(gotPerson.Value!));
    }

    [Fact]
    public async Task Tracking_returns_the_changes_since_the_subscription()
    {
        var tracking = fixture.Services.GetRequiredService<ITrackingRepository>();
        var request = new ChangesRequest<Guid> { Request = Guid.NewGuid(), Token = new() { PageSize = 100 } };
        await tracking.GetUpdates(request, _ct); // registers the subscription's cursor

        var (department, _) = await CreateDepartment(null, Person("Carl"));
        var updates = await tracking.GetUpdates(request, _ct);

        var change = Assert.Single(updates.Changes, x => x.Department?.NewOne?.Id == department.Id);
        Assert.Null(change.Department!.Value.OldOne);
        Assert.Contains(updates.Changes, x => x.Person?.NewOne?.Name == "Carl");
        Assert.Empty((await tracking.GetUpdates(request, _ct)).Changes);
    }

    [Fact]
    public async Task StatArea_counts_people_in_regions_over_a_three_level_tree()
    {
        var (root, _) = await CreateDepartment(null, Person("R1"));
        var (child, childPeople) = await CreateDepartment(root.Id, Person("C1"), Person("C2"));
        var (grandchild, grandchildPeople) = await CreateDepartment(child.Id, Person("G1"));

        using var scope = fixture.Services.CreateScope();
        var repositories = scope.ServiceProvider.GetRequiredService<IRepositoriesCollection>();
        var region = (await repositories.GetRepository<RegionOutput, RegionFilterOptions>()
            .Create(_ct, new RegionOutput { Name = "hall" })).Value![0];
        await repositories.GetRepository<RegionPersonLinkOutput, RegionPersonLinkFilterOptions>().Update(_ct,
            [.. childPeople.Concat(grandchildPeople).Select(x => new RegionPersonLinkOutput
                { PersonId = x.Id, RegionId = region.Id, AccessPointId = "door", PassageTime = DateTime.UtcNow })]);

        var stat = await scope.ServiceProvider.GetRequiredService<IAmReportRepository>().StatArea(
            new AreaFilter([], [], [region.Id]), [new DepartmentConstraint(root.Id, true)], _ct);

        // The root counts its whole subtree (its own person is in no region); the others count their own.
        Assert.Equal(3, stat.GlobalCount);
        Assert.Equal(3, stat.Records.Single(x => x.Id == root.Id).PeopleCount);
        Assert.Equal(2, stat.Records.Single(x => x.Id == child.Id).PeopleCount);
        Assert.Equal(1, stat.Records.Single(x => x.Id == grandchild.Id).PeopleCount);
    }

    [Fact]
    public async Task Faked_person_with_photo_is_saved()
    {
        var (department, _) = await CreateDepartment(null);
        var fake = fixture.Services.GetRequiredService<IAmFaker>().FakePerson("Person.Photo");
        Assert.NotEmpty(fake.Photo!.Blob);

        using var scope = fixture.Services.CreateScope();
        var people = scope.ServiceProvider.GetRequiredService<IRepositoriesCollection>()
            .GetRepository<PersonOutput, PersonFilterOptions>();
        var created = await people.Create(_ct, fake with { DepartmentId = department.Id });
        Assert.Equal(ResultCode.Success, created.Success);

        using var readScope = fixture.Services.CreateScope();
        var saved = await readScope.ServiceProvider.GetRequiredService<IRepositoriesCollection>()
            .GetRepository<PersonOutput, PersonFilterOptions>().Get(new PersonOutput { Id = created.Value![0].Id }, _ct);
        Assert.Equal(ResultCode.Success, saved.Success);
        Assert.Equal(fake.Name, saved.Value!.Name);
        Assert.Equal(fake.Photo.Blob, saved.Value.Photo!.Blob);
    }
}

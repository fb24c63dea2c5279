/*
 * Checks the AM data layer against the PostgreSQL database provided by the fixture. The schema
 * test reads every public column as "table.column YES/NO" from information_schema. It then asserts
 * that each column mapped by the two EF Core contexts is present with the same nullability, while
 * extra database columns are allowed. The link test uses the repositories collection to create a
 * department, a person and a level, then links the level to both. It reads the links back by key
 * pairs, one existing and one not.
 */
using ixraren.data.am.module;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Tests.AmData;

/// <summary>The AM data layer on PostgreSQL, on a database that am_migro made, through its registered services.</summary>
public class AmDataTests(AmDataFixture fixture) : IClassFixture<AmDataFixture>
{
    [Fact]
    public async Task Schema_has_every_column_of_both_contexts_with_its_nullability()
    {
        var columns = new HashSet<string>();
        await using (var connection = new NpgsqlConnection(fixture.ConnectionString))
        {
            await connection.OpenAsync();
            // information_schema.is_nullable holds YES or NO, so this text has the same shape as
            // the strings built from the EF model below.
            await using var reader = await new NpgsqlCommand("SELECT table_name || '.' || column_name || ' ' || is_nullable " +
                "FROM information_schema.columns WHERE table_schema = 'public'", connection).ExecuteReaderAsync();
            while (await reader.ReadAsync()) columns.Add(reader.GetString(0));
        }

        using var scope = fixture.Services.CreateScope();
        // The two context types are looked up by full name in the assembly that holds DataServices
        // and resolved from the scope, so renaming or moving a context breaks this lookup.
        var expected = new[] { "AmContext", "DynamicContext" }
            .Select(x => (DbContext)scope.ServiceProvider.GetRequiredService(
                typeof(DataServices).Assembly.GetType($"ixraren.data.am.module.db.{x}")!))
            .SelectMany(x => x.Model.GetEntityTypes())
            .SelectMany(e => e.GetProperties().Select(p => (Table: StoreObjectIdentifier.Table(e.GetTableName()!), Property: p)))
            .Select(x => $"{x.Table.Name}.{x.Property.GetColumnName(x.Table)} {(x.Property.IsColumnNullable(x.Table) ? "YES" : "NO")}");
        // Asserting that the missing set is empty makes a failure list the absent or differently
        // nullable columns.
        Assert.Empty(expected.Where(x => !columns.Contains(x)));
    }

    [Fact]
    public async Task Level_links_are_read_back_by_their_two_part_key()
    {
        using var scope = fixture.Services.CreateScope();
        var repositories = scope.ServiceProvider.GetRequiredService<IRepositoriesCollection>();
        var ct = CancellationToken.None;
        // Create returns a list in Value, and the first element carries the new id.
        var department = (await repositories.GetRepository<DepartmentOutput, DepartmentFilterOptions>().Create(ct, new DepartmentOutput { Name = "links" })).Value![0].Id;
        var person = (await repositories.GetRepository<PersonOutput, PersonFilterOptions>().Create(ct, new PersonOutput { Name = "Dora", Surname = "Tester", DepartmentId = department })).Value![0].Id;
        var level = (await repositories.GetRepository<LevelOutput, LevelFilterOptions>().Create(ct, new LevelOutput { Name = "links" })).Value![0].Id;
        var departmentLevels = repositories.GetRepository<DepartmentLevelOutput, BindingFilterOutput>();
        var personLevels = repositories.GetRepository<PersonLevelOutput, BindingFilterOutput>();
        await departmentLevels.Create(ct, new DepartmentLevelOutput(department, level));
        await personLevels.Create(ct, new PersonLevelOutput(person, level));

        // One key exists and one pairs the department with an unknown level. The single result
        // shows that unknown keys are skipped rather than failing the call.
        var got = await departmentLevels.Get([new(department, level), new(department, Guid.NewGuid())], ct);
        // The comparison with a freshly built instance relies on the output type's equality
        // comparing the two ids.
        Assert.Equal(new DepartmentLevelOutput(department, level), Assert.Single(got.Value!));
        // Here the level is real and the person unknown, so a mismatch in either part of the key
        // excludes the row.
        var gotPerson = await personLevels.Get([new(person, level), new(Guid.NewGuid(), level)], ct);
        Assert.Equal(new PersonLevelOutput(person, level), Assert.Single(gotPerson.Value!));
    }
}

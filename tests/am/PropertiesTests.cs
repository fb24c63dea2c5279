/*
 * Checks the extended-parameter services. Categories are created, renamed, listed and deleted.
 * Property schemes are written and read for eight entity kinds, and stored values are read back
 * per entry. A table of delegates drives each loop, so one loop body covers every generated client
 * method, and a new kind needs only a new row. No call here writes values, so the value test
 * inserts rows with SQL and exercises only the list side.
 */
using Google.Type;
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

/// <summary>Extended parameters: categories, the schemes of each entity kind, and the values of entries.</summary>
public class PropertiesTests(AmHost am) : IClassFixture<AmHost>
{
    [Fact]
    public async Task Categories_CrudAndList()
    {
        var client = new CategoryManagement.CategoryManagementClient(am.Host.Channel);
        var main = (await client.CreateCategoryAsync(new() { Category = new() { FriendlyName = "Main" } })).Category;
        var extra = (await client.CreateCategoryAsync(new() { Category = new() { FriendlyName = "Extra" } })).Category;

        // The returned descriptor is changed and sent back whole, so the update carries the id the
        // server assigned.
        main.FriendlyName = "Main renamed";
        Assert.Equal("Main renamed", Assert.Single((await client.UpdateCategoriesAsync(new() { Categories = { main } })).Categories).FriendlyName);

        var list = await client.ListCategoriesAsync(new() { Token = new() { PageSize = 10 } });
        // Other tests in this class share the host, so the list may hold more categories. The
        // check is only that both names are among them.
        Assert.Subset(list.Categories.Select(x => x.FriendlyName).ToHashSet(), new HashSet<string> { "Main renamed", "Extra" });

        // Deletion is checked by listing again, not by a get call.
        await client.DeleteCategoriesAsync(new() { Ids = { extra.Id } });
        list = await client.ListCategoriesAsync(new() { Token = new() { PageSize = 10 } });
        Assert.DoesNotContain(list.Categories, x => x.Id == extra.Id);
    }

    [Fact]
    public async Task Schemes_OfEachEntityKind()
    {
        var category = (await new CategoryManagement.CategoryManagementClient(am.Host.Channel)
            .CreateCategoryAsync(new() { Category = new() { FriendlyName = "Schemes" } })).Category;
        var client = new PropertiesSchemeManagement.PropertiesSchemeManagementClient(am.Host.Channel);
        // Each row pairs a kind's label with that kind's update and list calls. The label goes
        // into the parameter names, so each kind's rows can be told apart in the assertions.
        var kinds = new (string Kind, Func<UpdatePropertySchemeRequest, AsyncUnaryCall<UpdatePropertySchemeResponse>> Update,
            Func<ListPropertySchemeRequest, AsyncUnaryCall<ListPropertySchemeResponse>> List)[]
        {
            ("department", r => client.UpdateDepartmentPropertySchemesAsync(r), r => client.ListDepartmentPropertySchemesAsync(r)),
            ("person", r => client.UpdatePersonPropertySchemesAsync(r), r => client.ListPersonPropertySchemesAsync(r)),
            ("identifier", r => client.UpdateIdentifierPropertySchemesAsync(r), r => client.ListIdentifierPropertySchemesAsync(r)),
            ("level", r => client.UpdateLevelPropertySchemesAsync(r), r => client.ListLevelPropertySchemesAsync(r)),
            ("access point", r => client.UpdateAccessPointPropertySchemesAsync(r), r => client.ListAccessPointPropertySchemesAsync(r)),
            ("timezone", r => client.UpdateTimezonePropertySchemesAsync(r), r => client.ListTimezonePropertySchemesAsync(r)),
            ("interval", r => client.UpdateTimezoneIntervalPropertySchemesAsync(r), r => client.ListTimezoneIntervalPropertySchemesAsync(r)),
            ("shift interval", r => client.UpdateTimezoneShiftworkIntervalPropertySchemesAsync(r), r => client.ListTimezoneShiftworkIntervalPropertySchemesAsync(r)),
        };
        // The same ids, badge and floor, are written under every kind, and each list must return
        // exactly those two. This shows that schemes are kept separate per kind.
        foreach (var (kind, update, list) in kinds)
        {
            // badge has a null constraint and a category, and floor has a 1 to 9 range, so both
            // branches of the constraint oneof are sent to the server and read back.
            var written = await update(new()
            {
                Properties =
                {
                    new PropertyDescriptor { Id = "badge", Name = kind + " badge", Type = "string", ValueString = "none", PropertyCategoryId = category.Id,
                        NullConstraint = Google.Protobuf.WellKnownTypes.NullValue.NullValue },
                    new PropertyDescriptor { Id = "floor", Name = kind + " floor", Type = "int32", ValueInt32 = 1,
                        RangeConstraint = new() { MinInt = 1, MaxInt = 9 } },
                },
            });
            Assert.Equal(2, written.Properties.Count);

            // Sorting by id puts badge at read[0] and floor at read[1], whatever order the server
            // returns them in.
            var read = (await list(new() { Token = new() { PageSize = 10 } })).Properties.OrderBy(x => x.Id).ToArray();
            Assert.Equal(new[] { "badge", "floor" }, read.Select(x => x.Id));
            Assert.Equal((kind + " badge", "none", category.Id), (read[0].Name, read[0].ValueString, read[0].PropertyCategoryId));
            Assert.Equal(PropertyDescriptor.ConstraintsOneofCase.NullConstraint, read[0].ConstraintsCase);
            Assert.Equal((1, 9), (read[1].RangeConstraint.MinInt, read[1].RangeConstraint.MaxInt));

            // Upsert by the parameter's id: the second write changes the scheme in place.
            await update(new() { Properties = { new PropertyDescriptor { Id = "floor", Name = kind + " level", Type = "int32", ValueInt32 = 2 } } });
            // The second write names only floor and has no range. badge, which that write leaves
            // out, survives, so the count stays at 2 while floor's name and default value change.
            read = (await list(new() { Token = new() { PageSize = 10 } })).Properties.OrderBy(x => x.Id).ToArray();
            Assert.Equal((2, kind + " level", 2), (read.Length, read[1].Name, read[1].ValueInt32));
        }
    }

    /// <summary>
    /// Creates one real entry of each kind so every value row refers to an entry the service knows.
    /// The access point needs a level and a timezone, and both interval kinds need the timezone.
    /// </summary>
    [Fact]
    public async Task Values_OfEachEntityKind()
    {
        var channel = am.Host.Channel;
        var department = (await new DepartmentManagement.DepartmentManagementClient(channel)
            .CreateDepartmentsAsync(new() { Department = new() { Name = "Values" } })).Department.Id;
        var person = (await new PeopleManagement.PeopleManagementClient(channel)
            .CreatePeopleAsync(new() { Person = new() { Name = "Anna", Surname = "S", DepartmentId = department } })).Person.Id;
        var identifier = (await new IdentifiersManagement.IdentifiersManagementClient(channel).CreateIdentifiersAsync(new()
            { Identifier = new() { Name = "Card", Identifier = new() { Code = "ABCDEF", Type = 1, Size = 3 } } })).Identifier.Id;
        var level = (await new LevelsManagement.LevelsManagementClient(channel)
            .CreateLevelsAsync(new() { AccessLevel = new() { Name = "Level" } })).AccessLevel.Id;
        // The weekly interval is created inside the timezone. Its id is later read from the
        // returned timezone's first weekly interval.
        var interval = new IntervalDescriptor { Name = "Day", StartedAt = new() { Hours = 8 }, EndedAt = new() { Hours = 18 }, DailyMask = 31 };
        var timezone = (await new TimezonesManagement.TimezonesManagementClient(channel).CreateTimezoneAsync(new()
            { Timezone = new() { Name = "Values", WeeklySchedule = new() { Intervals = { interval } } } })).Timezone;
        var accessPoint = (await new AccessPointsManagement.AccessPointsManagementClient(channel).CreateAccessPointAsync(new()
            { AccessPoint = new() { Name = "Gate", UnitUid = "g1", AccessLevelId = level, TimezoneId = timezone.Id } })).AccessPoint.Id;
        var shift = (await new TimezoneShiftIntervalsManagement.TimezoneShiftIntervalsManagementClient(channel).CreateTimezoneShiftIntervalAsync(new()
        {
            Interval = new() { Name = "Shift", TimezoneId = timezone.Id, StartedAt = new() { Hours = 8 }, EndedAt = new() { Hours = 20 },
                StartedDay = new Date { Year = 2024, Month = 1, Day = 1 }, Period = 2 },
        })).Interval.Id;

        var schemes = new PropertiesSchemeManagement.PropertiesSchemeManagementClient(channel);
        var values = new PropertiesManagement.PropertiesManagementClient(channel);
        // Table gives the prefix of the value table and Column gives its entry column, both for
        // the raw insert. Entry is the id created above.
        var kinds = new (string Table, string Column, string Entry, Func<UpdatePropertySchemeRequest, AsyncUnaryCall<UpdatePropertySchemeResponse>> Scheme,
            Func<ListPropertiesRequest, AsyncUnaryCall<ListPropertiesResponse>> List)[]
        {
            ("department", "department_id", department, r => schemes.UpdateDepartmentPropertySchemesAsync(r), r => values.ListDepartmentPropertiesAsync(r)),
            ("person", "person_id", person, r => schemes.UpdatePersonPropertySchemesAsync(r), r => values.ListPersonPropertiesAsync(r)),
            ("identifier", "identifier_id", identifier, r => schemes.UpdateIdentifierPropertySchemesAsync(r), r => values.ListIdentifierPropertiesAsync(r)),
            ("level", "access_level_id", level, r => schemes.UpdateLevelPropertySchemesAsync(r), r => values.ListLevelPropertiesAsync(r)),
            ("access_point", "access_point_id", accessPoint, r => schemes.UpdateAccessPointPropertySchemesAsync(r), r => values.ListAccessPointPropertiesAsync(r)),
            ("timezone", "timezone_id", timezone.Id, r => schemes.UpdateTimezonePropertySchemesAsync(r), r => values.ListTimezonePropertiesAsync(r)),
            ("timezone_interval", "timezone_interval_id", timezone.WeeklySchedule.Intervals[0].Id,
                r => schemes.UpdateTimezoneIntervalPropertySchemesAsync(r), r => values.ListTimezoneIntervalPropertiesAsync(r)),
            ("timezone_shiftwork_interval", "timezone_shiftwork_interval_id", shift,
                r => schemes.UpdateTimezoneShiftworkIntervalPropertySchemesAsync(r), r => values.ListTimezoneShiftworkIntervalPropertiesAsync(r)),
        };
        foreach (var (table, column, entry, scheme, list) in kinds)
        {
            // Each kind gets one string parameter named color. The scheme id in the response
            // becomes the inserted row's property_schema_id.
            var written = await scheme(new() { Properties = { new PropertyDescriptor { Id = "color", Name = "Color", Type = "string", ValueString = "none" } } });
            var schemeId = Assert.Single(written.Properties).PropertySchemeId;
            // No rpc writes these values (department and person values come with their updates): the row is written as those do.
            await am.Sql($"INSERT INTO {table}_properties ({column}, property_schema_id, value, who_is, readonly, internal) " +
                "VALUES (@entry, @scheme, '\"blue\"', 'test', false, false)", ("entry", Guid.Parse(entry)), ("scheme", Guid.Parse(schemeId)));

            // The row stores the JSON text "blue" with its quotes, and the list returns it
            // unquoted in ValueString, so values are kept as JSON.
            var read = await list(new() { EntryId = entry, Token = new() { PageSize = 10 } });
            var value = Assert.Single(read.Properties);
            Assert.Equal(("color", schemeId, "blue"), (value.Id, value.PropertySchemeId, value.ValueString));
            // The response carries the value twice, in Properties and in OldProperties, and both
            // must hold the one color value.
            Assert.Equal(("color", "blue"), (Assert.Single(read.OldProperties).Id, read.OldProperties[0].ValueString));
            // The page token counts the entry's values only.
            Assert.Equal(1, read.Token.Size);
            // A new random entry id has no rows, so its token size is 0. This call also sends no
            // page size.
            Assert.Equal(0, (await list(new() { EntryId = Guid.NewGuid().ToString() })).Token.Size);
        }
    }
}

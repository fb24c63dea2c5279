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

        main.FriendlyName = "Main renamed";
        Assert.Equal("Main renamed", Assert.Single((await client.UpdateCategoriesAsync(new() { Categories = { main } })).Categories).FriendlyName);

        var list = await client.ListCategoriesAsync(new() { Token = new() { PageSize = 10 } });
        Assert.Subset(list.Categories.Select(x => x.FriendlyName).ToHashSet(), new HashSet<string> { "Main renamed", "Extra" });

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
        foreach (var (kind, update, list) in kinds)
        {
            var written = await update(new()
            {
                Properties =
                {
                    new PropertyDescriptor { Id = "badge", Name = kind + " badge", Type = "string", ValueString = "none", PropertyCategoryId = category.Id },
                    new PropertyDescriptor { Id = "floor", Name = kind + " floor", Type = "int32", ValueInt32 = 1,
                        RangeConstraint = new() { MinInt = 1, MaxInt = 9 } },
                },
            });
            Assert.Equal(2, written.Properties.Count);

            var read = (await list(new() { Token = new() { PageSize = 10 } })).Properties.OrderBy(x => x.Id).ToArray();
            Assert.Equal(new[] { "badge", "floor" }, read.Select(x => x.Id));
            Assert.Equal((kind + " badge", "none", category.Id), (read[0].Name, read[0].ValueString, read[0].PropertyCategoryId));
            Assert.Equal((1, 9), (read[1].RangeConstraint.MinInt, read[1].RangeConstraint.MaxInt));

            // Upsert by the parameter's id: the second write changes the scheme in place.
            await update(new() { Properties = { new PropertyDescriptor { Id = "floor", Name = kind + " level", Type = "int32", ValueInt32 = 2 } } });
            read = (await list(new() { Token = new() { PageSize = 10 } })).Properties.OrderBy(x => x.Id).ToArray();
            Assert.Equal((2, kind + " level", 2), (read.Length, read[1].Name, read[1].ValueInt32));
        }
    }
}

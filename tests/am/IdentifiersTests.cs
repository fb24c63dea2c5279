/*
 * Runs the identifier rpcs against a development-mode AM. The test creates an access level and two
 * card identifiers, then updates them by full descriptor and by id-only packets that add or remove
 * level links. It reads them back through get, list and stream, and deletes them. It also checks
 * that one failing packet in a batch keeps the others from being applied, and that a code too
 * short for its size is refused.
 */
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

/// <summary>Identifiers (cards, keys) with their access level links.</summary>
public class IdentifiersTests(AmHost am) : IClassFixture<AmHost>
{
    /// <summary>
    /// With Size 3, the six-character codes used here are accepted, while the four-character code
    /// in the last test is refused.
    /// </summary>
    private static IdentifierDescriptor Card(string name, string code) =>
        new() { Name = name, Identifier = new() { Code = code, Type = 1, Size = 3 } };

    [Fact]
    public async Task Identifiers_WithLevels()
    {
        var levels = new LevelsManagement.LevelsManagementClient(am.Host.Channel);
        var level = (await levels.CreateLevelsAsync(new() { AccessLevel = new() { Name = "Doors" } })).AccessLevel;
        var client = new IdentifiersManagement.IdentifiersManagementClient(am.Host.Channel);
        var first = (await client.CreateIdentifiersAsync(new() { Identifier = Card("First", "a1b2c3") })).Identifier;
        var second = (await client.CreateIdentifiersAsync(new() { Identifier = Card("Second", "0000FF") })).Identifier;
        // The stored code comes back upper-cased: "a1b2c3" is answered as "A1B2C3".
        Assert.Equal("A1B2C3", first.Identifier.Code);

        var update = new UpdateIdentifiersRequest();
        update.IdentifierPackets.Add(new UpdateIdentifiersRequest.Types.IdentifierUpdatePacket
        {
            // Times as Create answered them (0001-01-01): written back as UTC.
            Identifier = new() { Id = first.Id, Name = "First renamed", Identifier = first.Identifier, CreatedAt = first.CreatedAt, UpdatedAt = first.UpdatedAt },
            Added = new() { AccessLevels = { level } },
        });
        await client.UpdateIdentifiersAsync(update);

        var got = (await client.GetIdentifierAsync(new() { Id = first.Id })).Identifier;
        Assert.Equal(("First renamed", "A1B2C3", 1, 3), (got.Name, got.Identifier.Code, got.Identifier.Type, got.Identifier.Size));
        Assert.Equal(level.Id, Assert.Single(got.AccessLevels).Id);
        // A zero CreatedAt here would mean the update overwrote the creation time instead of
        // keeping it.
        Assert.True(got.CreatedAt.Seconds > 0, "creation time kept by the update");

        var list = await client.ListIdentifiersAsync(new() { Includes = new() { IncludeLevels = true }, Token = new() { PageSize = 10 } });
        // Names are sorted before comparing because the list order is not part of what is checked.
        Assert.Equal(new[] { "First renamed", "Second" }, list.Identifiers.Select(x => x.Name).Order());
        Assert.Single(list.Identifiers.Single(x => x.Id == first.Id).AccessLevels);
        using (var stream = client.StreamIdentifiers(new() { Token = new() { PageSize = 1 } }))
        {
            // With a page size of 1 and two identifiers, the stream yields two messages of one
            // identifier each.
            var pages = await stream.ResponseStream.ReadAllAsync().ToListAsync();
            Assert.Equal(new[] { "First renamed", "Second" }, pages.SelectMany(p => p.Identifiers).Select(x => x.Name).Order());
            Assert.Equal(2, pages.Count);
        }

        // This packet names the identifier only by Guid, so only its level links change and its
        // fields stay as they are.
        var removal = new UpdateIdentifiersRequest();
        removal.IdentifierPackets.Add(new UpdateIdentifiersRequest.Types.IdentifierUpdatePacket
        {
            Guid = first.Id, Removed = new() { AccessLevels = { level } },
        });
        await client.UpdateIdentifiersAsync(removal);
        Assert.Empty((await client.GetIdentifierAsync(new() { Id = first.Id })).Identifier.AccessLevels);

        // A level added beside the removal of a level the second identifier never held is not kept.
        var failing = new UpdateIdentifiersRequest();
        failing.IdentifierPackets.Add(new UpdateIdentifiersRequest.Types.IdentifierUpdatePacket { Guid = first.Id, Added = new() { AccessLevels = { level } } });
        failing.IdentifierPackets.Add(new UpdateIdentifiersRequest.Types.IdentifierUpdatePacket { Guid = second.Id, Removed = new() { AccessLevels = { level } } });
        // The second packet removes a link the second identifier does not have, so the whole batch
        // fails. The next check shows the first packet's addition was not kept either.
        await Assert.ThrowsAsync<RpcException>(() => client.UpdateIdentifiersAsync(failing).ResponseAsync);
        Assert.Empty((await client.GetIdentifierAsync(new() { Id = first.Id })).Identifier.AccessLevels);

        await client.DeleteIdentifiersAsync(new() { Ids = { first.Id, second.Id } });
        // After deletion, a get on a removed id answers NotFound rather than an empty identifier.
        var missing = await Assert.ThrowsAsync<RpcException>(() => client.GetIdentifierAsync(new() { Id = first.Id }).ResponseAsync);
        Assert.Equal(StatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task Identifier_WithWrongCodeLength_IsInvalid()
    {
        var client = new IdentifiersManagement.IdentifiersManagementClient(am.Host.Channel);
        var error = await Assert.ThrowsAsync<RpcException>(() => client.CreateIdentifiersAsync(new() { Identifier = Card("Bad", "ABCD") }).ResponseAsync);
        Assert.Equal(StatusCode.InvalidArgument, error.StatusCode);
    }
}

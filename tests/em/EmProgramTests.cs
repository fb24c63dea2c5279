/*
 * Drives the EM configuration, template and server-info services against one shared development
 * host. The configuration test saves 27 configurations and reads them as a paged stream. The
 * template test uploads a JSON text of about 5 KB by client streaming in 2000-byte chunks, walks
 * the list one page at a time by token, and downloads the text back by server streaming. Its exact
 * list and count checks expect only the three templates it creates, so nothing else in the class
 * may add templates.
 */
using Xunit;
using Google.Protobuf;
using Grpc.Core;
using Ixraren.Em;

namespace Tests.Em;

public class EmProgramTests(EmHost em) : IClassFixture<EmHost>
{
    [Fact]
    public async Task Configurations_SaveGetStreamDelete()
    {
        var client = new EventManagerConfiguration.EventManagerConfigurationClient(em.Host.Channel);
        var a = (await client.SaveConfigurationAsync(new() { Configuration = new() { Name = "cfg-a", Type = "t", Data = "{\"a\":1}", Active = true } })).Configuration;
        await client.SaveConfigurationAsync(new() { Configuration = new() { Name = "cfg-b", Type = "t", Data = "{}" } });
        // The server assigns a Guid id and a positive serial id on save.
        Assert.True(Guid.TryParse(a.Id, out _));
        Assert.True(a.SerialId > 0);

        var got = await client.GetConfigurationAsync(new() { Name = "cfg-a" });
        Assert.Equal("{\"a\":1}", Assert.Single(got.Configurations).Data);

        // Twenty-five more plus the two earlier saves give 27 configurations, which a page size of
        // 20 splits into messages of 20 and 7.
        for (int i = 0; i < 25; i++)
            await client.SaveConfigurationAsync(new() { Configuration = new() { Name = $"cfg-{i}", Type = "t", Data = "{}" } });
        var names = new List<string>();
        using (var stream = client.StreamConfigurations(new ConfigurationRequest()))
            await foreach (var r in stream.ResponseStream.ReadAllAsync())
                names.AddRange(r.Configurations.Select(c => c.Name)); // each message its own page of 20
        Assert.Equal(27, names.Count);
        // The distinct count catches a configuration repeated across page boundaries.
        Assert.Equal(27, names.Distinct().Count());

        // an id that is not a Guid matches no row
        var bad = await Assert.ThrowsAsync<RpcException>(async () => await client.GetConfigurationAsync(new() { Id = "not-a-guid" }));
        Assert.Equal(StatusCode.NotFound, bad.StatusCode);
        // Deleting by a non-Guid id returns without error and removes nothing, so cfg-b is still
        // found.
        await client.DeleteConfigurationAsync(new() { Id = "not-a-guid" });
        Assert.Single((await client.GetConfigurationAsync(new() { Name = "cfg-b" })).Configurations);

        await client.DeleteConfigurationAsync(new() { Id = a.Id });
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetConfigurationAsync(new() { Id = a.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
    }

    [Fact]
    public async Task Templates_PutSaveListGetDelete()
    {
        var client = new EventManagerTemplate.EventManagerTemplateClient(em.Host.Channel);
        await client.PutTemplateAsync(new() { Template = new() { Name = "tpl-put", Data = "{\"p\":1}" } });

        // The wrapper around the 5000 x characters adds 11, giving 5011 ASCII characters and so
        // 5011 UTF-8 bytes.
        var data = "{\"text\":\"" + new string('x', 5000) + "\"}";
        var bytes = System.Text.Encoding.UTF8.GetBytes(data);
        using (var save = client.SaveTemplate())
        {
            // The meta message goes first, and the data chunks follow it.
            await save.RequestStream.WriteAsync(new() { Meta = new() { Name = "tpl-stream" } });
            // With 5011 bytes the loop sends chunks at offsets 0, 2000 and 4000, the last holding
            // 1011 bytes; IsLast is true only at i = 2, where 3 * 2000 >= 5011.
            for (int i = 0; i * 2000 < bytes.Length; i++)
                await save.RequestStream.WriteAsync(new() { Data = new() {
                    Chunk = ByteString.CopyFrom(bytes.Skip(i * 2000).Take(2000).ToArray()), Index = i, IsLast = (i + 1) * 2000 >= bytes.Length } });
            // The request stream is completed before the response is awaited.
            await save.RequestStream.CompleteAsync();
            Assert.Equal("tpl-stream", (await save).Template.Name);
        }

        await client.PutTemplateAsync(new() { Template = new() { Name = "tpl-put2", Data = "{}" } });
        var list = await client.ListTemplatesAsync(new());
        // The list is expected in creation order, with the streamed template between the two puts.
        Assert.Equal(["tpl-put", "tpl-stream", "tpl-put2"], list.Templates.Select(t => t.Name));

        // following the answered tokens, a page of one at a time, lists every template once
        var paged = new List<string>();
        var token = new PageToken { PageSize = 1 };
        // Each request carries the token from the previous answer, and the loop stops at the first
        // empty page: three templates at one per page take four requests.
        for (ListTemplatesResponse page; (page = await client.ListTemplatesAsync(new() { Token = token })).Templates.Count > 0; token = page.Token)
            paged.AddRange(page.Templates.Select(t => t.Name));
        Assert.Equal(list.Templates.Select(t => t.Name), paged);

        var received = new MemoryStream();
        TemplateMeta? meta = null;
        using (var get = client.GetTemplate(new() { Name = "tpl-stream" }))
            await foreach (var r in get.ResponseStream.ReadAllAsync())
                if (r.Meta != null) meta = r.Meta; else r.Data.Chunk.WriteTo(received);
        Assert.Equal(bytes.Length, meta!.TotalSize);
        Assert.Equal(data, System.Text.Encoding.UTF8.GetString(received.ToArray()));

        // an id that is not a Guid matches no template
        await client.DeleteTemplateAsync(new() { Id = "not-a-guid" });
        Assert.Equal(3, (await client.ListTemplatesAsync(new())).Templates.Count);
        // GetTemplate is server-streamed, so the NotFound error only surfaces when the first
        // message is read with MoveNext.
        var bad = await Assert.ThrowsAsync<RpcException>(async () =>
        {
            using var get = client.GetTemplate(new() { Id = "not-a-guid" });
            await get.ResponseStream.MoveNext();
        });
        Assert.Equal(StatusCode.NotFound, bad.StatusCode);

        await client.DeleteTemplateAsync(new() { Name = "tpl-stream" });
        var e = await Assert.ThrowsAsync<RpcException>(async () =>
        {
            using var get = client.GetTemplate(new() { Name = "tpl-stream" });
            await get.ResponseStream.MoveNext();
        });
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
    }

    [Fact]
    public async Task ServerInfo_AnswersVersionAndNodeName()
    {
        var info = await new ServerInfoManagement.ServerInfoManagementClient(em.Host.Channel).GetServerInfoAsync(new());
        Assert.NotEmpty(info.Version);
        // The development host is started without a node-name variable, and the test expects the
        // machine name.
        Assert.Equal(Environment.MachineName, info.NodeName);
    }

    [Fact]
    public async Task PutTemplate_EmptyName_InvalidArgument()
    {
        var client = new EventManagerTemplate.EventManagerTemplateClient(em.Host.Channel);
        // An empty template name is expected to be refused as InvalidArgument.
        var e = await Assert.ThrowsAsync<RpcException>(async () =>
            await client.PutTemplateAsync(new() { Template = new() { Name = "", Data = "{}" } }));
        Assert.Equal(StatusCode.InvalidArgument, e.StatusCode);
    }
}

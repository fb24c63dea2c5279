/*
 * Runs one photo's whole life over gRPC against the host: it creates a department and two people,
 * uploads a generated PNG for each, then reads, lists, replaces and deletes them. Every size check
 * decodes the bytes the server sends back with Magick.NET, so the checks cover what the server
 * stores and returns, not what was uploaded.
 */
using Google.Protobuf;
using Grpc.Core;
using ImageMagick;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

public class PhotosTests(AmHost am) : IClassFixture<AmHost>
{
    /// <summary>
    /// Makes a solid-colour PNG of the given size in memory. Only the dimensions matter to the
    /// resize checks.
    /// </summary>
    private static ByteString Image(uint width, uint height)
    {
        using var image = new MagickImage(MagickColors.Teal, width, height) { Format = MagickFormat.Png };
        return ByteString.CopyFrom(image.ToByteArray());
    }

    [Fact]
    public async Task Photos_CreateWithThumbnailGetListUpdateDelete()
    {
        var client = new PhotosManagement.PhotosManagementClient(am.Host.Channel);
        var department = (await new DepartmentManagement.DepartmentManagementClient(am.Host.Channel)
            .CreateDepartmentsAsync(new() { Department = new() { Name = "Photos" } })).Department;
        var people = new PeopleManagement.PeopleManagementClient(am.Host.Channel);
        var ann = (await people.CreatePeopleAsync(new() { Person = new() { Name = "Ann", Surname = "Lee", DepartmentId = department.Id } })).Person;
        var bob = (await people.CreatePeopleAsync(new() { Person = new() { Name = "Bob", Surname = "Ray", DepartmentId = department.Id } })).Person;

        var a = (await client.CreatePhotoAsync(new() { Photo = new() { Name = "ann.png", PersonId = ann.Id, Blob = Image(700, 1400) } })).Photo;
        var b = (await client.CreatePhotoAsync(new() { Photo = new() { Name = "bob.png", PersonId = bob.Id, Blob = Image(400, 400) } })).Photo;

        var got = (await client.GetPhotoAsync(new() { Id = a.Id })).Photo;
        Assert.Equal(("ann.png", ann.Id), (got.Name, got.PersonId));
        // A 700×1400 upload scaled to 800 high keeps its 1:2 ratio, so it becomes 400×800.
        var info = new MagickImageInfo(got.Blob.ToByteArray());
        Assert.Equal((400u, 800u), (info.Width, info.Height)); // photos are sent 800 pixels high
        Assert.Equal(a.Id, (await client.GetPersonPhotoAsync(new() { Id = ann.Id })).Photo.Id);
        var thumbnail = (await client.GetPersonThumbnailAsync(new() { Id = ann.Id })).Thumbnail;
        Assert.Equal(a.Id, thumbnail.PhotoId);
        // The thumbnail is a separate image tied to the same photo id, and its height must not
        // exceed 350 pixels.
        Assert.True(new MagickImageInfo(thumbnail.Thumbnail.ToByteArray()).Height <= 350);
        Assert.True((await people.GetPeopleAsync(new() { Id = ann.Id })).Person.HasPhoto);

        // Both sides are sorted because the list order is not asserted. The host is shared only
        // within this class, and this is the class's only test, so exactly these two photos exist.
        Assert.Equal(new[] { a.Id, b.Id }.Order(), (await client.ListPhotosAsync(new())).Photos.Select(p => p.Id).Order());
        Assert.Equal(b.Id, Assert.Single((await client.ListPhotosAsync(new() { PersonId = bob.Id })).Photos).Id);

        var updated = await client.UpdatePhotosAsync(new() { Photos = { new PhotoDescriptor { Id = b.Id, Name = "bob-2.png", PersonId = bob.Id, Blob = Image(1000, 500) } } });
        Assert.Equal("bob-2.png", Assert.Single(updated.Photos).Name);
        got = (await client.GetPhotoAsync(new() { Id = b.Id })).Photo;
        info = new MagickImageInfo(got.Blob.ToByteArray());
        // The replacement is 1000×500. Scaled to 800 high it becomes 1600 wide, which shows that
        // an update runs the same resize as a create.
        Assert.Equal(("bob-2.png", 1600u), (got.Name, info.Width));

        // Deleting both ids returns both photos. After that, both the photo lookup and the
        // person-to-photo lookup answer NotFound.
        Assert.Equal(2, (await client.DeletePhotosAsync(new() { Ids = { a.Id, b.Id } })).Photos.Count);
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetPhotoAsync(new() { Id = a.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetPersonPhotoAsync(new() { Id = ann.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
    }
}

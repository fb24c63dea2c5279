/*
 * Tests the biometrics service on a shared AmHost. A department, a person and an access level are
 * created first, and then two fingerprint templates are stored for the person. One template is
 * renamed and linked to the level, and the pair is then read, listed with and without blobs,
 * streamed a page at a time and deleted. Finger builds a complete descriptor whose three-byte Blob
 * ends in the index, so each template differs. A second test checks that a descriptor without a
 * template is refused.
 */
using Google.Protobuf;
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

/// <summary>Biometric templates of a person, with their access level links.</summary>
public class BiometricsTests(AmHost am) : IClassFixture<AmHost>
{
    /// <summary>
    /// Blob is the bytes 1, 2 and index, so index 2 gives 1, 2, 2. Name and Index also follow the
    /// argument.
    /// </summary>
    private static BiometricDescriptor Finger(string person, int index) => new()
    {
        PersonId = person, Name = "Finger " + index, Type = "FINGERPRINT", Index = index, Constraint = 1,
        DriverId = "driver", Blob = ByteString.CopyFrom(1, 2, (byte)index),
    };

    [Fact]
    public async Task Biometrics_CrudListAndStream()
    {
        var channel = am.Host.Channel;
        var department = (await new DepartmentManagement.DepartmentManagementClient(channel)
            .CreateDepartmentsAsync(new() { Department = new() { Name = "Bio" } })).Department.Id;
        var person = (await new PeopleManagement.PeopleManagementClient(channel)
            .CreatePeopleAsync(new() { Person = new() { Name = "Anna", Surname = "S", DepartmentId = department } })).Person.Id;
        var level = (await new LevelsManagement.LevelsManagementClient(channel)
            .CreateLevelsAsync(new() { AccessLevel = new() { Name = "Lab" } })).AccessLevel;
        var client = new BiometricsManagement.BiometricsManagementClient(channel);
        var first = (await client.CreateBiometricAsync(new() { Biometric = Finger(person, 1) })).Biometric;
        var second = (await client.CreateBiometricAsync(new() { Biometric = Finger(person, 2) })).Biometric;
        Assert.Equal(("Finger 1", person), (first.Name, first.PersonId));

        // The update sends the full descriptor, Blob included, together with the level to link in
        // Added.
        var update = new UpdateBiometricRequest();
        update.BiometricPackets.Add(new UpdateBiometricRequest.Types.BiometricUpdatePacket
        {
            Biometric = new() { Id = first.Id, PersonId = person, Name = "Thumb", Type = "FINGERPRINT", Index = 1, Constraint = 1,
                DriverId = "driver", Blob = first.Blob },
            Added = new() { AccessLevels = { level } },
        });
        Assert.Equal("Thumb", Assert.Single((await client.UpdateBiometricAsync(update)).Biometrics).Name);

        var got = (await client.GetBiometricAsync(new() { Id = first.Id })).Biometric;
        Assert.Equal(("Thumb", first.Blob), (got.Name, got.Blob));
        // The link added by the update shows up in the AccessLevels of a single Get.
        Assert.Equal(level.Id, Assert.Single(got.AccessLevels).Id);
        Assert.Equal(person, (await client.GetPersonBiometricAsync(new() { PersonId = person })).Biometric.PersonId);

        // The full list and the meta list use the same request, so both cover the person's two
        // templates.
        var request = new ListBiometricsRequest { PersonId = person, Includes = new() { IncludeAccessLevels = true }, Token = new() { PageSize = 10 } };
        var list = await client.ListBiometricsAsync(request);
        Assert.Equal(new[] { "Finger 2", "Thumb" }, list.Biometrics.Select(x => x.Name).Order());
        // ListBiometrics returns the templates with their Blob filled.
        Assert.All(list.Biometrics, x => Assert.False(x.Blob.IsEmpty));
        var meta = await client.ListBiometricsMetaAsync(request);
        Assert.Equal(2, meta.Biometrics.Count);
        // ListBiometricsMeta returns the same entries with an empty Blob.
        Assert.All(meta.Biometrics, x => Assert.True(x.Blob.IsEmpty));

        // PageSize 1 splits the two templates across messages, and collecting every message gives
        // both ids.
        using var stream = client.StreamBiometrics(new() { PersonId = person, Token = new() { PageSize = 1 } });
        var streamed = new List<BiometricDescriptor>();
        await foreach (var part in stream.ResponseStream.ReadAllAsync()) streamed.AddRange(part.Biometrics);
        Assert.Equal(new[] { first.Id, second.Id }.Order(), streamed.Select(x => x.Id).Order());

        // Delete answers with the removed templates.
        var deleted = await client.DeleteBiometricAsync(new() { Ids = { first.Id, second.Id } });
        Assert.Equal(2, deleted.Biometrics.Count);
        // ResponseAsync is awaited so that the unary call's failure surfaces as an RpcException.
        var missing = await Assert.ThrowsAsync<RpcException>(() => client.GetBiometricAsync(new() { Id = first.Id }).ResponseAsync);
        Assert.Equal(StatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task Biometric_WithoutTemplate_IsInvalid()
    {
        var client = new BiometricsManagement.BiometricsManagementClient(am.Host.Channel);
        // Only Type is set, with no person, name or Blob, and the create is refused.
        var error = await Assert.ThrowsAsync<RpcException>(() => client.CreateBiometricAsync(new() { Biometric = new() { Type = "FACE" } }).ResponseAsync);
        Assert.Equal(StatusCode.InvalidArgument, error.StatusCode);
    }
}

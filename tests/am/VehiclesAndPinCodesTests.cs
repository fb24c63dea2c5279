/*
 * Exercises the vehicle and PIN-code management services over gRPC against the class's shared
 * host, covering create, get, list with and without a person filter, update, delete, and refusal
 * of bad input. Owners come from Person, which makes a new department and a person in it, so every
 * call yields a distinct person id. The unfiltered list assertions expect exactly the items made
 * here, so they assume nothing else on that host creates vehicles or PIN codes.
 */
using Grpc.Core;
using Ixraren.Am;
using Xunit;
namespace Tests.Am;

public class VehiclesAndPinCodesTests(AmHost am) : IClassFixture<AmHost>
{
    /// <summary>
    /// Creates a fresh "Owners" department on every call rather than reusing one, then a person in
    /// it, and returns only the new person's id.
    /// </summary>
    private async Task<string> Person(string name)
    {
        var department = (await new DepartmentManagement.DepartmentManagementClient(am.Host.Channel)
            .CreateDepartmentsAsync(new() { Department = new() { Name = "Owners" } })).Department;
        return (await new PeopleManagement.PeopleManagementClient(am.Host.Channel)
            .CreatePeopleAsync(new() { Person = new() { Name = name, Surname = "Owner", DepartmentId = department.Id } })).Person.Id;
    }

    [Fact]
    public async Task Vehicles_CreateGetListUpdateDelete()
    {
        var client = new VehiclesManagement.VehiclesManagementClient(am.Host.Channel);
        var owner = await Person("Driver");
        // Only the car gets an owner and the van gets none, so the owner filter at the first
        // filtered list can match the car alone.
        var car = (await client.CreateVehicleAsync(new() { Vehicle = new() { Name = "Car", LicensePlate = "A123BC", Model = "Sedan", Vin = "VIN1", PersonId = owner } })).Vehicle;
        var van = (await client.CreateVehicleAsync(new() { Vehicle = new() { Name = "Van", LicensePlate = "B456CD", Model = "Van", Vin = "VIN2" } })).Vehicle;

        var got = (await client.GetVehicleAsync(new() { Id = car.Id })).Vehicle;
        Assert.Equal(("Car", "A123BC", "Sedan", "VIN1", owner), (got.Name, got.LicensePlate, got.Model, got.Vin, got.PersonId));
        // Both id sequences are sorted before comparison, so the check does not depend on the
        // order the service lists vehicles in.
        Assert.Equal(new[] { car.Id, van.Id }.Order(), (await client.ListVehiclesAsync(new())).Vehicles.Select(v => v.Id).Order());
        Assert.Equal(car.Id, Assert.Single((await client.ListVehiclesAsync(new() { PersonId = owner })).Vehicles).Id);

        // The descriptor repeats every field, not only the changed plate, and also assigns the van
        // to the owner; after this the owner has both vehicles, hence the count of two below.
        var change = new VehicleDescriptor { Id = van.Id, Name = "Van", LicensePlate = "B789CD", Model = "Van", Vin = "VIN2", PersonId = owner };
        var updated = await client.UpdateVehiclesAsync(new() { VehiclePackets = { new UpdateVehiclesRequest.Types.VehicleUpdatePacket { Vehicle = change } } });
        Assert.Equal("B789CD", Assert.Single(updated.Vehicles).LicensePlate);
        Assert.Equal(2, (await client.ListVehiclesAsync(new() { PersonId = owner })).Vehicles.Count);

        // Deleting both ids is expected to answer with both removed vehicles, and the car is then
        // gone.
        Assert.Equal(2, (await client.DeleteVehiclesAsync(new() { Ids = { car.Id, van.Id } })).Vehicles.Count);
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetVehicleAsync(new() { Id = car.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
        // A vehicle with a name but no licence plate is expected to be refused as InvalidArgument.
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.CreateVehicleAsync(new() { Vehicle = new() { Name = "No plate" } }));
        Assert.Equal(StatusCode.InvalidArgument, e.StatusCode);
    }

    [Fact]
    public async Task PinCodes_CreateGetListUpdateDelete()
    {
        var client = new PinCodesManagement.PinCodesManagementClient(am.Host.Channel);
        var ann = await Person("Ann");
        var bob = await Person("Bob");
        // Both codes share the name "Door" but belong to different people, and the test expects
        // both creations to succeed.
        var a = (await client.CreatePinCodeAsync(new() { PinCode = new() { Name = "Door", Code = "1234", PersonId = ann } })).PinCode;
        var b = (await client.CreatePinCodeAsync(new() { PinCode = new() { Name = "Door", Code = "5678", PersonId = bob } })).PinCode;

        var got = (await client.GetPinCodeAsync(new() { Id = a.Id })).PinCode;
        Assert.Equal(("Door", "1234", ann), (got.Name, got.Code, got.PersonId));
        // Filtering by Bob must return only his code, even though Ann's code has the same name.
        Assert.Equal(b.Id, Assert.Single((await client.ListPinCodesAsync(new() { PersonId = bob })).PinCodes).Id);
        Assert.Equal(2, (await client.ListPinCodesAsync(new())).PinCodes.Count);

        var change = new PinCodeDescriptor { Id = a.Id, Name = "Gate", Code = "4321", PersonId = ann };
        // A guid packet beside the model packet is passed over.
        var updated = await client.UpdatePinCodesAsync(new() { PinCodePackets = { new UpdatePinCodesRequest.Types.PinCodeUpdatePacket { Guid = b.Id }, new UpdatePinCodesRequest.Types.PinCodeUpdatePacket { PinCode = change } } });
        // Only the packet carrying a model yields an updated entry, so the response holds exactly
        // one PIN code.
        Assert.Equal("4321", Assert.Single(updated.PinCodes).Code);
        // Reading the code back confirms the rename was stored, not just echoed in the update
        // response.
        Assert.Equal("Gate", (await client.GetPinCodeAsync(new() { Id = a.Id })).PinCode.Name);

        Assert.Equal(2, (await client.DeletePinCodesAsync(new() { Ids = { a.Id, b.Id } })).PinCodes.Count);
        var e = await Assert.ThrowsAsync<RpcException>(async () => await client.GetPinCodeAsync(new() { Id = b.Id }));
        Assert.Equal(StatusCode.NotFound, e.StatusCode);
        // A code containing a letter is expected to be refused as InvalidArgument.
        e = await Assert.ThrowsAsync<RpcException>(async () => await client.CreatePinCodeAsync(new() { PinCode = new() { Code = "12a4", PersonId = ann } }));
        Assert.Equal(StatusCode.InvalidArgument, e.StatusCode);
    }
}

/*
 * Fills an entry's Whois from the login in the current gRPC session's user claims, ignoring the
 * source descriptor. The session comes in through the constructor, so the resolver has to be
 * created by a container that can supply IGrpcSession.
 */
using AutoMapper;
using ixraren.boilerplate.common.module;
using ixraren.data.am.module.models;

namespace ixraren.interactions.am.module.mapper;

internal class WhoIsValueResolver : IValueResolver<Ixraren.Am.PropertyValueDescriptor, EntryPropertyOutput, string>
{
	private readonly IGrpcSession grpcSession;

	public WhoIsValueResolver(IGrpcSession grpcSession)
	{
		this.grpcSession = grpcSession;
	}

	public string Resolve(Ixraren.Am.PropertyValueDescriptor source, EntryPropertyOutput destination, string destMember, ResolutionContext context)
	{
		return grpcSession.UserClaims.Login;
	}
}

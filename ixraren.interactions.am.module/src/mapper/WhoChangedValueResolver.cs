/*
 * Fills the who-changed string when AutoMapper maps person or department descriptors, with or
 * without links, to PersonOutput or DepartmentOutput. Every Resolve keeps the descriptor's
 * WhoChanged if it holds non-whitespace text. Otherwise it substitutes the login from the user
 * claims of the gRPC session passed to the constructor.
 */
using ixraren.boilerplate.common.module;
using AutoMapper;

namespace ixraren.interactions.am.module.mapper
{

    /// <summary>
    /// One instance serves all four descriptor-to-output member maps. The overloads differ only in
    /// parameter types and share the same fallback rule.
    /// </summary>
    internal class WhoChangedValueResolver : IValueResolver<Ixraren.Am.PersonDescriptor, data.am.module.models.PersonOutput, string>,
        IValueResolver<Ixraren.Am.DepartmentDescriptor, data.am.module.models.DepartmentOutput, string>,
        IValueResolver<Ixraren.Am.PersonDescriptorNoLinks, data.am.module.models.PersonOutput, string>,
        IValueResolver<Ixraren.Am.DepartmentDescriptorNoLinks, data.am.module.models.DepartmentOutput, string>
    {
        private IGrpcSession grpcSession;
        public WhoChangedValueResolver(IGrpcSession grpcSession)
        {
            this.grpcSession = grpcSession;
        }

        /// <summary>
        /// A null, empty or whitespace-only WhoChanged, such as "  ", yields the session login
        /// instead of the blank value.
        /// </summary>
        public string Resolve(Ixraren.Am.PersonDescriptor source, data.am.module.models.PersonOutput destination, string destMember, ResolutionContext context)
        {
            if (!string.IsNullOrWhiteSpace(source.WhoChanged))
            {
                return source.WhoChanged;
            }

            // UserClaims is read from the session at each resolve, not captured when the resolver
            // is constructed.
            return grpcSession.UserClaims.Login;
        }

        public string Resolve(Ixraren.Am.DepartmentDescriptor source, data.am.module.models.DepartmentOutput destination, string destMember, ResolutionContext context)
        {
            if (!string.IsNullOrWhiteSpace(source.WhoChanged))
            {
                return source.WhoChanged;
            }

            return grpcSession.UserClaims.Login;
        }

        public string Resolve(Ixraren.Am.PersonDescriptorNoLinks source, data.am.module.models.PersonOutput destination, string destMember, ResolutionContext context)
        {
            if (!string.IsNullOrWhiteSpace(source.WhoChanged))
            {
                return source.WhoChanged;
            }

            return grpcSession.UserClaims.Login;
        }

        public string Resolve(Ixraren.Am.DepartmentDescriptorNoLinks source, data.am.module.models.DepartmentOutput destination, string destMember, ResolutionContext context)
        {
            if (!string.IsNullOrWhiteSpace(source.WhoChanged))
            {
                return source.WhoChanged;
            }

            return grpcSession.UserClaims.Login;
        }
    }
}

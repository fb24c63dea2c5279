/*
 * Reads the login name and roles from an HTTP context's user, recomputed on every property access.
 */
using System.Collections.Generic;
using System.Linq;
using ixraren.boilerplate.common.module;
using Microsoft.AspNetCore.Http;

namespace ixraren.interactions.em.module.services;

internal class GrpcUserClaims: IGrpcUserClaims
{
        public GrpcUserClaims(HttpContext? httpContext)
        {
            _httpContext = httpContext;
        }
        
        /// <summary>
        /// Empty string when there is no context or no name claim.
        /// </summary>
        public string Login => 
            _httpContext?
                .User
                .FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name")?
                .Value ?? "";
        /// <summary>
        /// Keeps every role claim's value in claim order; empty list without a context.
        /// </summary>
        public IReadOnlyCollection<string> Roles => _httpContext?
            .User
            .Claims
            .Where(x=> x.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role")
            .Select(x=>x.Value)
            .ToList() ?? new List<string>();

        private HttpContext? _httpContext;
}

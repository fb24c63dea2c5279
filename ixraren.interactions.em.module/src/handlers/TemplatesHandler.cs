/*
 * Serves template listing, fetching, saving, replacing and deleting over gRPC by passing each
 * request and the call's cancellation token to TemplatesInteractor. The unary list, save and put
 * return the interactor's model on success and otherwise translate its ResultCode into a gRPC
 * status: 400 to InvalidArgument, 404 to NotFound, 409 to AlreadyExists and anything else to
 * Internal, though ListTemplates maps only 404. GetTemplate streams the interactor's items out,
 * while SaveTemplate hands the incoming client stream to the interactor to consume.
 */
using System;
using System.Threading.Tasks;
using Ixraren.Em;
using ixraren.interactions.em.module.interactors;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;

namespace ixraren.interactions.em.module.handlers
{
    public class TemplatesHandler: EventManagerTemplate.EventManagerTemplateBase
    {
        private readonly TemplatesInteractor _interactor;
        public TemplatesHandler(TemplatesInteractor interactor)
        {
            _interactor = interactor;
        }

        [Authorize(Policy = "Read")]
        public override async Task<ListTemplatesResponse> ListTemplates(ListTemplatesRequest request, ServerCallContext context)
        {
            var result = await _interactor.ListTemplates(request, context.CancellationToken);
            if (result.Success && result.Model != null)
            {
                // The interactor already returns the full ListTemplatesResponse, so it is passed
                // through unchanged.
                return result.Model;
            }

            RpcException exception;
            if (result.ResultCode == 404)
            {
                exception = new RpcException(new Status(StatusCode.NotFound, "Not found templates"));
            }
            else
            {
                exception = new RpcException(new Status(StatusCode.Internal, "List templates failed"));
            }
            throw exception;
        }

        [Authorize(Policy = "Read")]
        public override async Task GetTemplate(GetTemplateRequest request, IServerStreamWriter<GetTemplateStreamResponse> responseStream, ServerCallContext context)
        {
            // A request with no oneof filter set is rejected before the interactor is called.
            if (request.FilterCase == GetTemplateRequest.FilterOneofCase.None)
            {
                throw new RpcException(new Status(StatusCode.InvalidArgument, "Filter required"));
            }
            
            // Tracks whether anything was written, since an empty sequence is the only signal of a
            // missing template.
            var hasResponse = false;
            
            await foreach (GetTemplateStreamResponse response in _interactor.StreamTemplate(request, context.CancellationToken))
            {
                hasResponse = true;
                await responseStream.WriteAsync(response);
            }

            // NotFound is raised only when the interactor yielded nothing; once any item has been
            // written the call ends normally.
            if (!hasResponse)
            {
                throw new RpcException(new Status(StatusCode.NotFound, "Not found template"));
            }
        }

        [Authorize(Policy = "Write")]
        public override async Task<SaveTemplateResponse> SaveTemplate(IAsyncStreamReader<SaveTemplateStreamRequest> requestStream, ServerCallContext context)
        {
            // ReadAllAsync wraps the request stream as an async sequence that is read only as the
            // interactor enumerates it, so client messages are pulled during this await.
            var result = await _interactor.SaveTemplateStream(
                requestStream.ReadAllAsync(context.CancellationToken),
                context.CancellationToken);
            if (result.Success && result.Model != null)
            {
                return new SaveTemplateResponse
                {
                    Template = result.Model
                };
            }

            RpcException exception;
            // For example a result code of 409 becomes AlreadyExists, while an unlisted code such
            // as 500 becomes Internal.
            exception = result.ResultCode switch
            {
                400 => new RpcException(new Status(StatusCode.InvalidArgument, "Invalid save template stream")),
                404 => new RpcException(new Status(StatusCode.NotFound, "Not found template")),
                409 => new RpcException(new Status(StatusCode.AlreadyExists, "Template already exists")),
                _ => new RpcException(new Status(StatusCode.Internal, "Save template failed"))
            };
            throw exception;
        }

        [Authorize(Policy = "Write")]
        public override async Task<PutTemplateResponse> PutTemplate(PutTemplateRequest request, ServerCallContext context)
        {
            var result = await _interactor.PutTemplate(
                request,
                context.CancellationToken);
            // A success with a null Model is treated like a failure and mapped by ResultCode
            // below.
            if (result.Success && result.Model != null)
            {
                return new PutTemplateResponse
                {
                    Template = result.Model
                };
            }

            RpcException exception;
            exception = result.ResultCode switch
            {
                400 => new RpcException(new Status(StatusCode.InvalidArgument, "Invalid put template request")),
                404 => new RpcException(new Status(StatusCode.NotFound, "Not found template")),
                409 => new RpcException(new Status(StatusCode.AlreadyExists, "Template already exists")),
                _ => new RpcException(new Status(StatusCode.Internal, "Put template failed"))
            };
            throw exception;
        }
        
        [Authorize(Policy = "Write")]
        public override async Task<Empty> DeleteTemplate(DeleteTemplateRequest request, ServerCallContext context)
        {
            // Returns Empty after the interactor completes, without checking its result.
            await _interactor.DeleteTemplate(request, context.CancellationToken);
            
            return new Empty();
        }
    }
}

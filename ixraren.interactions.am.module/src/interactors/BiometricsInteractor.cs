using System.Collections.Immutable;
using ixraren.data.am.module.models;
using ixraren.data.am.module.services;
using ixraren.interactions.am.module.extensions;
using ixraren.interactions.am.module.models;
using AutoMapper;
using Ixraren.Am;

namespace ixraren.interactions.am.module.interactors
{
	/// <summary>
	/// Represents an interactor for handling biometric-related operations.
	/// </summary>
	public class BiometricsInteractor
	{
		private readonly IMapper mapper;
		private readonly IUnitOfWork unitOfWork;

		/// <summary>
		/// Represents an interactor for handling biometric operations.
		/// </summary>
		public BiometricsInteractor(IMapper mapper, IUnitOfWork unitOfWork)
		{
			this.mapper = mapper;
			this.unitOfWork = unitOfWork;
		}

		/// <summary>
		/// Retrieves a biometric by its ID.
		/// </summary>
		/// <param name="id">The ID of the biometric.</param>
		/// <param name="token">The cancellation token.</param>
		/// <returns>An option containing the retrieved biometric.</returns>
		internal async ValueTask<Option<BiometricDescriptor>> GetBiometric(Guid id, CancellationToken token)
		{
			var result = await unitOfWork.BiometricsRepository.Get(new BiometricOutput()
			{
				Id = id
			}, token);

			return result.MakeResponse(mapper.Map<BiometricDescriptor>(result.Value));
		}

		/// <summary>
		/// Retrieves the biometric information for a person by their ID.
		/// </summary>
		/// <param name="personId">The ID of the person.</param>
		/// <param name="token">The cancellation token.</param>
		/// <returns>An option containing the biometric descriptor if found, otherwise an empty option.</returns>
		internal async ValueTask<Option<BiometricDescriptor>> GetBiometricByPerson(Guid personId, CancellationToken token)
		{
			var options = new BiometricFilterOptions()
			{
				PersonId = personId,
				Token = new()
				{
					PageSize = 1
				}
			};

			// Only the first matching record is wanted, so both the list filter and the options
			// token ask for a page size of 1.
			var result = await unitOfWork.BiometricsRepository.List(new ListFilter<BiometricFilterOptions>(
				new()
				{
					PageSize = 1,
				}, options), token);

			// When the person has no biometric, FirstOrDefault yields null and that null is what
			// gets mapped into the response.
			var output = result.Value.FirstOrDefault();
			var response = mapper.Map<BiometricDescriptor>(output);

			return result.MakeResponse(response);
		}

		/// <summary>
		/// Retrieves a collection of biometric data from the server.
		/// </summary>
		/// <param name="ids">The identifiers of the biometric data to retrieve.</param>
		/// <param name="token">The cancellation token.</param>
		/// <returns>An option containing the collection of biometric data.</returns>
		internal async ValueTask<Option<BiometricDescriptor[]>> GetBiometrics(Guid[] ids, CancellationToken token)
		{
			var outputs = ids.Select(id =>
			{
				return new BiometricOutput()
				{
					Id = id
				}; ;
			}).ToArray();

			var result = await unitOfWork.BiometricsRepository.Get(outputs, token);

			var response = mapper.Map<BiometricDescriptor[]>(result.Value);

			return result.MakeResponse(response);
		}

		/// <summary>
		/// Retrieves a list of biometrics based on the provided filter.
		/// </summary>
		/// <param name="filter">The filter criteria for the biometrics.</param>
		/// <param name="token">The cancellation token.</param>
		/// <returns>An option containing the list of biometrics.</returns>
		internal async ValueTask<Option<ListBiometricsResponse>> ListBiometric(ListBiometricsRequest filter, CancellationToken token)
		{
			var options = mapper.Map<ListFilter<BiometricFilterOptions>>(filter);
			var listResult = await unitOfWork.BiometricsRepository.List(options, token);
			var response = mapper.Map<BiometricDescriptor[]>(listResult.Value);

			var result = new ListBiometricsResponse();
			result.Biometrics.AddRange(response);

			// The response token copies offset and size from the repository token, and its Count
			// becomes Size.
			result.Token = new Ixraren.Am.PageToken()
			{
				PageOffset = listResult.ResponseToken.PageOffset,
				PageSize = listResult.ResponseToken.PageSize,
				Size = listResult.ResponseToken.Count
			};

			// Success is reported with code 200 without checking listResult's own status.
			return new()
			{
				Success = true,
				ResultCode = 200,
				Model = result
			};
		}

		/// <summary>
		/// Streams biometrics page by page and yields one response per repository page. The
		/// cancellation token is bound to the enumerator, so a token passed to WithCancellation
		/// reaches StreamData.
		/// </summary>
		internal async IAsyncEnumerable<Option<StreamBiometricsResponse>> StreamBiometrics(StreamBiometricsRequest filter, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken token)
		{
			var options = mapper.Map<ListFilter<BiometricFilterOptions>>(filter);

			var biometricStream = unitOfWork.BiometricsRepository.StreamData(options, token);

			await foreach (var page in biometricStream)
			{
				var response = mapper.Map<BiometricDescriptor[]>(page.Value);

				StreamBiometricsResponse responseModel = new ();
				responseModel.Biometrics.AddRange(response);
				responseModel.Token = new Ixraren.Am.PageToken()
				{
					PageOffset = page.ResponseToken.PageOffset,
					PageSize = page.ResponseToken.PageSize,
					Size = page.ResponseToken.Count
				};

				// Each streamed page gets its own PageToken, so the client can follow its position
				// in the stream.
				yield return new()
				{
					Success = true,
					Model = responseModel,
					ResultCode = 200
				};
			}
		}

		/// <summary>
		/// Updates the biometric data based on the provided request.
		/// </summary>
		/// <param name="request">The update biometric request.</param>
		/// <param name="token">The cancellation token.</param>
		/// <returns>An option containing the updated biometric data.</returns>
		internal async ValueTask<Option<BiometricDescriptor[]>> UpdateBiometric(UpdateBiometricRequest request, CancellationToken token)
		{
			// A packet carries either a bare Guid string or a full Biometric; the id comes from
			// whichever case is set. A packet with an unparsable id is skipped.
			var collectionRemove = request.BiometricPackets.Select(x => (x.ModelCase == UpdateBiometricRequest.Types.BiometricUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Biometric.Id, x.Removed));
			foreach ((var Id, var collection) in collectionRemove)
			{
				if (collection is UpdateBiometricRequest.Types.BiometricCollections item && Guid.TryParse(Id, out var biometricId))
				{
					if (item.AccessLevels?.Count > 0)
					{
						// Level ids that fail to parse become Guid.Empty and are dropped here, so
						// one bad id never stops the other unlinks.
						var links = item.AccessLevels.Select(x => Guid.TryParse(x.Id, out var id) ? id : Guid.Empty).
							Where(x => x != Guid.Empty).
							Select(x => new BiometricLevelOutput()
							{
								BiometricId = biometricId,
								AccessLevelId = x
							}).
							ToArray();

						await unitOfWork.BiometricLevelLinkRepository.Unlink(token, links);
					}
				}
			}

			// Unlinks run before links, so a level listed as both removed and added in one request
			// ends up linked.
			var collectionLinks = request.BiometricPackets.Select(x => (x.ModelCase == UpdateBiometricRequest.Types.BiometricUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Biometric.Id, x.Added));

			foreach ((var Id, var collection) in collectionLinks)
			{
				if (collection is UpdateBiometricRequest.Types.BiometricCollections item && Guid.TryParse(Id, out var biometricId))
				{
					if (item.AccessLevels?.Count > 0)
					{
						// An added level whose id does not parse is treated as a new level. It is
						// created from its model and then linked, while levels with a valid id are
						// only linked.
						var levels = item.AccessLevels.Select(x => new
						{
							Guid = Guid.TryParse(x.Id, out var id) ? id : Guid.Empty,
							Model = x
						}).ToList();

						var links = levels.
							Where(x => x.Guid != Guid.Empty).
							Select(x => new BiometricLevelOutput()
							{
								BiometricId = biometricId,
								AccessLevelId = x.Guid
							}).
							ToArray();

						var createdLevels = levels.
							Where(x => x.Guid == Guid.Empty).
							Select(x => mapper.Map<LevelOutput>(x.Model)).
							ToArray();

						/// create levels

						var createResult = await unitOfWork.LevelRepository.Create(token, createdLevels);
						// The new levels get their ids from the create result, so their links can
						// be built only after Create returns.
						var createdLevelLinks = createResult.Value.
							Select(x => new BiometricLevelOutput()
							{
								BiometricId = biometricId,
								AccessLevelId = x.Id
							}).
							ToArray();

						await unitOfWork.BiometricLevelLinkRepository.Link(token, links);
						await unitOfWork.BiometricLevelLinkRepository.Link(token, createdLevelLinks);
					}
				}
			}
			

			// Only packets that carry a full Biometric are written back. Guid-only packets change
			// links alone.
			var outputs = request.BiometricPackets.Where(x => x.ModelCase == UpdateBiometricRequest.Types.BiometricUpdatePacket.ModelOneofCase.Biometric).
				Select(x => mapper.Map<BiometricOutput>(x.Biometric)).
				ToArray();


			var update = await unitOfWork.BiometricsRepository.Update(token, outputs);
			// Link, unlink, level-create and update changes are all committed together here,
			// before the records are read back.
			await unitOfWork.SaveChanges(token);

			// The ids from the request are merged with the ids the update returned. Unparsable ids
			// (Guid.Empty) and duplicates are removed, so each record is fetched once. For
			// example, request ids {A, A, "x"} plus updated {A, B} give {A, B}.
			var guids = 
				request.BiometricPackets.Select(x => x.ModelCase == UpdateBiometricRequest.Types.BiometricUpdatePacket.ModelOneofCase.Guid ? x.Guid : x.Biometric.Id).
				Select(x => Guid.TryParse(x, out var add) ? add : Guid.Empty).
				Concat(update.Value.Select(x => x.Id)).
				Where(x => x != Guid.Empty).
				Distinct().
				Select(x => new BiometricOutput()
				{
					Id = x
				}).
				ToArray();

			var result = await unitOfWork.BiometricsRepository.Get(guids, token);

			var response = mapper.Map<BiometricDescriptor[]>(result.Value);

			return result.MakeResponse(response);
		}

		/// <summary>
		/// Deletes biometric data from the system.
		/// </summary>
		/// <param name="ids">The IDs of the biometric data to be deleted.</param>
		/// <param name="token">The cancellation token.</param>
		/// <returns>An asynchronous operation that returns an option containing the result of the deletion.</returns>
		internal async ValueTask<Option<BiometricDescriptor[]>> DeleteBiometric(Guid[] ids, CancellationToken token)
		{
			var outputs = ids.Select(x => new BiometricOutput()
			{
				Id = x
			}).ToArray();

			// The records are read before Delete so the response can still describe what was
			// removed.
			var result = await unitOfWork.BiometricsRepository.Get(outputs, token);
			await unitOfWork.BiometricsRepository.Delete(token, outputs);
			await unitOfWork.SaveChanges(token);

			var response = mapper.Map<BiometricDescriptor[]>(result.Value);
			return result.MakeResponse(response);
		}

		/// <summary>
		/// Creates a biometric for a person.
		/// </summary>
		/// <param name="biometric">The biometric descriptor.</param>
		/// <param name="token">The cancellation token.</param>
		/// <returns>An option containing the created biometric descriptor.</returns>
		internal async ValueTask<Option<BiometricDescriptor>> CreateBiometric(BiometricDescriptor biometric, CancellationToken token)
		{
			var output = mapper.Map<BiometricOutput> (biometric);

			// The created keys come back as outputs and are used directly as the lookup for the
			// read-back, after SaveChanges has committed the insert.
			var createResult = await unitOfWork.BiometricsRepository.Create(token, [output]);
			await unitOfWork.SaveChanges(token);

			var result = await unitOfWork.BiometricsRepository.Get(createResult.Value, token);

			// Maps the single created record into the response descriptor.
			return result.MakeSingleResponse<BiometricOutput, BiometricDescriptor>(mapper);
		}
	}
}

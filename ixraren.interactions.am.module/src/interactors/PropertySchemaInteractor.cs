using AutoMapper;
using ixraren.data.am.module.models;
using ixraren.data.am.module.services;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;

namespace ixraren.interactions.am.module.interactors;

/// <summary>
/// Интерактор для работы с схемой множественных свойств
/// </summary>
public class PropertySchemaInteractor
{
    private IMapper _mapper;
    private IUnitOfWork _unitOfWork;
    
    /// <summary>
    /// Конструктор интерактора множественных свойств
    /// </summary>
    /// <param name="mapper">Преобразователь данных.</param>
    /// <param name="unitOfWork">Единица работы.</param>
    public PropertySchemaInteractor(IMapper mapper, IUnitOfWork unitOfWork)
    {
        _mapper = mapper;
        _unitOfWork = unitOfWork;
    }

    /// <summary>
    /// Получает список множественных свойств отдела.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественных свойства отдела или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListDepartmentPropertySchemas(Ixraren.Am.ListPropertySchemeRequest request, CancellationToken token)
    {
        // Schema listing maps the request to a PropertySchemaFilterOptions filter. This is a
        // different filter type from the one used for property values, so the two profiles are
        // configured separately.
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.DepartmentPropertySchemaRepository.List(filter, token);

        // Each List*PropertySchemas method differs only in the schema repository it queries.
        // Paging and response shaping are shared in listPropertySchemas.
        return await listPropertySchemas(result);
    }
    
    /// <summary>
    /// Получает список множественных свойств персоны.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественные свойства персоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListPersonPropertySchemas(Ixraren.Am.ListPropertySchemeRequest request, CancellationToken token)
    {
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.PersonPropertySchemaRepository.List(filter, token);

        return await listPropertySchemas(result);
    }
    
    /// <summary>
    /// Получает список множественных свойств идентификатора.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественные свойства идентификатора или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListIdentifierPropertySchemas(Ixraren.Am.ListPropertySchemeRequest request, CancellationToken token)
    {
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.IdentifierPropertySchemaRepository.List(filter, token);

        return await listPropertySchemas(result);
    }
    
    /// <summary>
    /// Получает список множественных свойств уровня.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественные свойства уровня или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListLevelPropertySchemas(Ixraren.Am.ListPropertySchemeRequest request, CancellationToken token)
    {
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.LevelPropertySchemaRepository.List(filter, token);

        return await listPropertySchemas(result);
    }
    
    /// <summary>
    /// Получает список множественных свойств точки доступа.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественные свойства точки доступа или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListAccessPointPropertySchemas(Ixraren.Am.ListPropertySchemeRequest request, CancellationToken token)
    {
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.AccessPointPropertySchemaRepository.List(filter, token);

        return await listPropertySchemas(result);
    }
    
    /// <summary>
    /// Получает список множественных свойств временной зоны.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественные свойства временной зоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListTimezonePropertySchemas(Ixraren.Am.ListPropertySchemeRequest request, CancellationToken token)
    {
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.TimezonePropertySchemaRepository.List(filter, token);

        return await listPropertySchemas(result);
    }
    
    /// <summary>
    /// Получает список множественных свойств интервала временной зоны.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественные свойства интервала временной зоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListTimezoneIntervalPropertySchemas(Ixraren.Am.ListPropertySchemeRequest request, CancellationToken token)
    {
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.TimezoneIntervalPropertySchemaRepository.List(filter, token);

        return await listPropertySchemas(result);
    }
    
    /// <summary>
    /// Получает список множественных свойств интервала сменного графика.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей множественные свойства интервала сменного графика или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> ListTimezoneShiftworkIntervalPropertySchemas(
        Ixraren.Am.ListPropertySchemeRequest request, 
        CancellationToken token)
    {
        var filter = _mapper.Map<ListFilter<PropertySchemaFilterOptions>>(request);

        var result = await _unitOfWork.TimezoneShiftworkIntervalPropertySchemaRepository.List(filter, token);

        return await listPropertySchemas(result);
    }

    /// <summary>
    /// Обновляет множественные свойства департамента.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства отдела или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertDepartmentPropertySchema(Ixraren.Am.UpdatePropertySchemeRequest request, CancellationToken token)
    {
        // Incoming descriptors are mapped to storage models before the repository sees them. An
        // empty Properties list maps to an empty array and is passed on unchanged.
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        // Update only stages changes in the unit of work. Nothing is persisted until SaveChanges
        // runs.
        var result = await _unitOfWork.DepartmentPropertySchemaRepository.Update(token, properties);

        // SaveChanges is awaited even when Update reported an error, so any changes staged before
        // that error are still committed. The response below reflects the Update result, not the
        // outcome of the save.
        await _unitOfWork.SaveChanges(token);
        
        // The returned descriptors come from the Update result captured before saving, so values
        // assigned by the store during SaveChanges appear only if the repository already set them
        // on those objects.
        return await upsertPropertySchema(result);
    }
    
    /// <summary>
    /// Обновляет множественные свойства персоны.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства персоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertPersonPropertySchema(Ixraren.Am.UpdatePropertySchemeRequest request, CancellationToken token)
    {
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        var result = await _unitOfWork.PersonPropertySchemaRepository.Update(token, properties);

        await _unitOfWork.SaveChanges(token);
        
        return await upsertPropertySchema(result);
    }
    
    /// <summary>
    /// Обновляет множественные свойства идентификатора.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства идентификатора или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertIdentifierPropertySchema(Ixraren.Am.UpdatePropertySchemeRequest request, CancellationToken token)
    {
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        var result = await _unitOfWork.IdentifierPropertySchemaRepository.Update(token, properties);

        await _unitOfWork.SaveChanges(token);
        
        return await upsertPropertySchema(result);
    }
    
    /// <summary>
    /// Обновляет множественные свойства уровня.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства уровня или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertLevelPropertySchema(Ixraren.Am.UpdatePropertySchemeRequest request, CancellationToken token)
    {
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        var result = await _unitOfWork.LevelPropertySchemaRepository.Update(token, properties);

        await _unitOfWork.SaveChanges(token);
        
        return await upsertPropertySchema(result);
    }
    
    /// <summary>
    /// Обновляет множественные свойства точки доступа.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства точки доступа или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertAccessPointPropertySchema(Ixraren.Am.UpdatePropertySchemeRequest request, CancellationToken token)
    {
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        var result = await _unitOfWork.AccessPointPropertySchemaRepository.Update(token, properties);

        await _unitOfWork.SaveChanges(token);
        
        return await upsertPropertySchema(result);
    }
    
    /// <summary>
    /// Обновляет множественные свойства временной зоны.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства временной зоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertTimezonePropertySchema(Ixraren.Am.UpdatePropertySchemeRequest request, CancellationToken token)
    {
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        var result = await _unitOfWork.TimezonePropertySchemaRepository.Update(token, properties);

        await _unitOfWork.SaveChanges(token);
        
        return await upsertPropertySchema(result);
    }
    
    /// <summary>
    /// Обновляет множественные свойства интервала временной зоны.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства интервала временной зоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertTimezoneIntervalPropertySchema(Ixraren.Am.UpdatePropertySchemeRequest request, CancellationToken token)
    {
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        var result = await _unitOfWork.TimezoneIntervalPropertySchemaRepository.Update(token, properties);

        await _unitOfWork.SaveChanges(token);
        
        return await upsertPropertySchema(result);
    }
    
    /// <summary>
    /// Обновляет множественные свойства интервала сменного графика.
    /// </summary>
    /// <param name="request">Запрос на обновление свойств.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей обновлённые свойства интервала сменного графика или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> UpsertTimezoneShiftworkIntervalPropertySchema(
        Ixraren.Am.UpdatePropertySchemeRequest request, 
        CancellationToken token)
    {
        var properties = _mapper.Map<PropertySchemaOutput[]>(request.Properties);

        var result = await _unitOfWork.TimezoneShiftworkIntervalPropertySchemaRepository.Update(token, properties);

        await _unitOfWork.SaveChanges(token);
        
        return await upsertPropertySchema(result);
    }

    /// <summary>
    /// This runs synchronously despite being async, and it is awaited only to fit the ValueTask
    /// signature. It performs no I/O.
    /// </summary>
    private async ValueTask<Option<Ixraren.Am.ListPropertySchemeResponse>> listPropertySchemas(
        ListResult<PropertySchemaOutput[]> result
    ){
        // Only the descriptor shape is produced here, unlike property values, which also fill an
        // OldProperties list.
        var properties = _mapper.Map<Ixraren.Am.PropertyDescriptor[]>(result.Value);

        var response = new Ixraren.Am.ListPropertySchemeResponse();
        response.Properties.AddRange(properties);
        // As with property values, Size is the repository's total Count, while PageOffset and
        // PageSize echo the applied paging. For example, offset 0, size 50 and count 7 returns 7
        // items with Size 7.
        response.Token = new Ixraren.Am.PageToken()
        {
            PageOffset = result.ResponseToken.PageOffset,
            PageSize = result.ResponseToken.PageSize,
            Size = result.ResponseToken.Count
        };

        // Failure or success is decided by MakeResponse from the repository result. A failed query
        // therefore yields an error option rather than an empty page.
        return result.MakeResponse(response);
    }
    
    /// <summary>
    /// The shared tail of every Upsert method. It has no paging, because an update returns just the
    /// stored descriptors.
    /// </summary>
    private async ValueTask<Option<Ixraren.Am.UpdatePropertySchemeResponse>> upsertPropertySchema(
        Result<PropertySchemaOutput[]> result
    ){
        // Descriptors are mapped from the Update result value, so their order follows what the
        // repository returned, not necessarily the request order.
        var properties = _mapper.Map<Ixraren.Am.PropertyDescriptor[]>(result.Value);

        var response = new Ixraren.Am.UpdatePropertySchemeResponse();
        response.Properties.AddRange(properties);

        // MakeResponse picks between the response and the error carried by the Update result.
        return result.MakeResponse(response);
    }
}

using AutoMapper;
using ixraren.data.am.module.models;
using ixraren.data.am.module.services;
using ixraren.interactions.am.module.models;
using ixraren.interactions.am.module.extensions;

namespace ixraren.interactions.am.module.interactors;

/// <summary>
/// Интерактор для работы с множественными свойствами
/// </summary>
public class PropertiesInteractor
{
    /// <summary>
    /// Both dependencies are set once in the constructor and shared by every call on this instance,
    /// so all lists go through the same unit of work.
    /// </summary>
    private IMapper _mapper;
    private IUnitOfWork _unitOfWork;
    
    /// <summary>
    /// Конструктор интерактора свойств
    /// </summary>
    /// <param name="mapper">Преобразователь данных.</param>
    /// <param name="unitOfWork">Единица работы.</param>
    public PropertiesInteractor(IMapper mapper, IUnitOfWork unitOfWork)
    {
        _mapper = mapper;
        _unitOfWork = unitOfWork;
    }

    /// <summary>
    /// Получает список свойств отдела.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств отдела или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListDepartmentProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        // Every List*Properties method differs only in the repository it passes. Adding a new
        // entity kind means adding one such wrapper over a repository exposing EntryPropertyOutput
        // rows.
        var response = await ListProperties(
            request,
            _unitOfWork.DepartmentPropertyRepository,
            token);
        
        return response;
    }
    
    /// <summary>
    /// Получает список свойств персоны.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств персоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListPersonProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        var response = await ListProperties(
            request,
            _unitOfWork.PersonPropertyRepository,
            token);
        
        return response;
    }
    
    /// <summary>
    /// Получает список свойств идентификатора.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств идентификатора или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListIdentifierProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        var response = await ListProperties(
            request,
            _unitOfWork.IdentifierPropertyRepository,
            token);
        
        return response;
    }
    
    /// <summary>
    /// Получает список свойств уровня.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств уровня или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListLevelProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        var response = await ListProperties(
            request,
            _unitOfWork.LevelPropertyRepository,
            token);
        
        return response;
    }
    
    /// <summary>
    /// Получает список свойств точки доступа.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств точки доступа или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListAccessPointProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        var response = await ListProperties(
            request,
            _unitOfWork.AccessPointPropertyRepository,
            token);
        
        return response;
    }
    
    /// <summary>
    /// Получает список свойств временной зоны.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств временной зоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListTimezoneProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        var response = await ListProperties(
            request,
            _unitOfWork.TimezonePropertyRepository,
            token);
        
        return response;
    }
    
    /// <summary>
    /// Получает список свойств интервала временной зоны.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств интервала временной зоны или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListTimezoneIntervalProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        var response = await ListProperties(
            request,
            _unitOfWork.TimezoneIntervalPropertyRepository,
            token);
        
        return response;
    }
    
    /// <summary>
    /// Получает список свойств интервала сменного графика временной зоны.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств интервала сменного графика или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListTimezoneShiftworkIntervalProperties(
        Ixraren.Am.ListPropertiesRequest request,
        CancellationToken token)
    {
        var response = await ListProperties(
            request,
            _unitOfWork.TimezoneShiftworkIntervalPropertyRepository,
            token);
        
        return response;
    }

    /// <summary>
    /// Получает список свойств из указанного репозитория.
    /// </summary>
    /// <param name="request">Запрос на получение списка свойств</param>
    /// <param name="repository">Репозиторий для работы с привязками.</param>
    /// <param name="token">Токен отмены операции.</param>
    /// <returns>Задача с результатом операции, содержащей список свойств или ошибку.</returns>
    internal async ValueTask<Option<Ixraren.Am.ListPropertiesResponse>> ListProperties(
        Ixraren.Am.ListPropertiesRequest request,
        data.am.module.repositories.interfaces.IReadableRepository<EntryPropertyOutput, 
        PropertyBindingFilterOutput> repository,
        CancellationToken token)
    {
        // Request paging and filter fields become the repository filter through the AutoMapper
        // profile; a field missing from that profile is silently dropped, so the query runs
        // unfiltered on that field.
        var filter = _mapper.Map<ListFilter<PropertyBindingFilterOutput>>(request);

        var result = await repository.List(filter, token);

        // The same rows are mapped twice. OldProperties carries the value-descriptor shape and
        // Properties the descriptor shape, so clients reading either list see the same entries in
        // the same order.
        var oldProperties = _mapper.Map<Ixraren.Am.PropertyValueDescriptor[]>(result.Value);
        var properties = _mapper.Map<Ixraren.Am.PropertyDescriptor[]>(result.Value);

        var response = new Ixraren.Am.ListPropertiesResponse();
        // Both lists are filled from one repository result, so they always hold the same number of
        // items. Changing one mapping without the other makes them diverge for clients.
        response.OldProperties.AddRange(oldProperties);
        response.Properties.AddRange(properties);
        // The page token repeats the repository's paging state. Size is the total Count the
        // repository reports, not the length of this page. For example, offset 20, size 10 and
        // count 35 yields a page of at most 10 items with Size 35.
        response.Token = new Ixraren.Am.PageToken()
        {
            PageOffset = result.ResponseToken.PageOffset,
            PageSize = result.ResponseToken.PageSize,
            Size = result.ResponseToken.Count
        };

        // MakeResponse decides from the repository result whether the built response or an error
        // is returned, so the response object is built even when the query failed.
        return result.MakeResponse(response);
    }
}

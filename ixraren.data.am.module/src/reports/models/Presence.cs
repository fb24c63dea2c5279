namespace ixraren.data.am.module.reports.models;

/// <summary>
/// Запись посещаемости
/// </summary>
/// <param name="PersonId">ID человека</param>
/// <param name="DepartmentId">ID отделения</param>
/// <param name="RegionId">ID региона</param>
/// <param name="Name">Имя</param>
/// <param name="Surname">Фамилия</param>
/// <param name="Patronymic">Очество</param>
/// <param name="DepartmentName">Название отделения</param>
/// <param name="RegionName">Название региона</param>
/// <param name="DaysCount">Количество приходов</param>
public record struct Presence(Guid PersonId, Guid DepartmentId, Guid RegionId, string Name, string Surname,
    string Patronymic, string DepartmentName, string RegionName, int DaysCount, DayInfo[] DayInfos)
{
    /// <summary>
    /// Recomputed on every read by summing DayTimePresence over DayInfos, in the same unit as that
    /// field; for days of 2.5 and 6 it gives 8.5. An empty array gives 0, while a default Presence,
    /// whose DayInfos is null, throws here.
    /// </summary>
    public readonly double WholeTime => DayInfos.Sum(x => x.DayTimePresence);
}

/// <summary>
/// Информация о совершенном дне
/// </summary>
/// <param name="FirstEnter">Первый вход</param>
/// <param name="LastExit">Последний выход</param>
/// <param name="DayTimePresence">Время нахождения на территории за день</param>
public record struct DayInfo(DateTime FirstEnter, DateTime LastExit, double DayTimePresence);

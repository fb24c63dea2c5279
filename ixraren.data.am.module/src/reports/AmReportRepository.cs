/*
 * Builds attendance reports and statistics from passage logs, region-person links and a change log
 * using Entity Framework Core queries. Each public method sets a one-hour command timeout and
 * reads rows filtered by a time window, people, departments or regions, where an empty filter
 * array means no restriction. Each returns its rows together with the local start time and the
 * elapsed time of the run. The two presence reports load one region's entry and exit events, group
 * them per person and per local day in memory, and compute each day on a thread-pool task.
 * StatArea counts distinct people per department, and for constraints that ask for recursion it
 * widens a department to its subtree through a recursive PostgreSQL query in descDepsByRootId.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.reports.models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace ixraren.data.am.module.reports;
internal class AmReportRepository(
    ILogger<AmReportRepository> logger,
    AmContext context,
    DynamicContext dynamicContext) : IAmReportRepository
{
    /// <summary>
    /// Context serves the passage, region, link and department queries and the raw recursive SQL,
    /// while DContext serves only the audit changes.
    /// </summary>
    protected readonly AmContext Context = context;
    protected readonly DynamicContext DContext = dynamicContext;
    protected ILogger Logger { get; } = logger;

    /// <summary>
    /// Returns the start of the date's calendar day as UTC. Midnight is built in the date's own
    /// Kind and then converted, so a Local 10 May yields local 10 May 00:00 expressed in UTC, and a
    /// Utc date keeps its UTC midnight.
    /// </summary>
    private static DateTime getCurrentStartDay(DateTime date)
    {
        var midnight = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, date.Kind);
        return midnight.ToUniversalTime();
    }
    /// <summary>
    /// For today's local date, by which the days are grouped, it returns the current UTC time, so an
    /// open day is measured up to now. For any other date it returns the next midnight converted to
    /// UTC, for example 10 May becomes 11 May 00:00 in the probe's Kind.
    /// </summary>
    private static DateTime getCurrentEndDay(DateTime probe)
    {
        var utcNow = DateTime.UtcNow;
        if (probe.ToLocalTime().Date == utcNow.ToLocalTime().Date)
        {
            return utcNow.ToUniversalTime();
        }
        // The midnight keeps the probe's Kind, so its calendar day is the probe's day in that
        // Kind, while the today check above compares local dates.
        var midnight = new DateTime(probe.Year, probe.Month, probe.Day, 0, 0, 0, probe.Kind);
        return midnight.AddDays(1).ToUniversalTime();
    }

    /// <summary>
    /// Reports, per person and per day, the span from the first entry into the region to the last
    /// exit from it, and time spent outside in between is counted too. Every matching person is
    /// computed before paging, so Offset and Size select people from the full result, not rows.
    /// </summary>
    public async Task<Report<Presence>> ReportSimplePresence(
        BaseFilter baseFilter,
        Guid regionId,
        ReportFilter filter,
        CancellationToken token)
    {
        var startTime = DateTime.Now;

        // Устанавливаем таймаут для команды
        Context.Database.SetCommandTimeout(TimeSpan.FromSeconds(3600));

        // Получаем регион напрямую (не зависит от person'а)
        var region = await Context.Regions
            .Where(x => x.Id == regionId)
            .FirstAsync();

        // Базовый запрос для получения всех событий
        var reportSourceTemp = Context.PassageLogs
            .AsNoTracking()
            .Where(x => x.PassageTime > filter.StartedTime)
            .Where(x => x.PassageTime < filter.EndedTime);

        // These are the rows where the region is the entry side. The next statement puts the
        // exit-side rows before them, and the later ordering by PassageTime interleaves both sets.
        var reportSource = reportSourceTemp
            .Where(x => x.RegionPassInId == regionId);
        reportSource = reportSourceTemp
            .Where(x => x.RegionPassOutId == regionId)
            .Concat(reportSource);

        // Сортируем
        reportSource = reportSource.OrderBy(pl => pl.PassageTime);

        // Фильтруем по people и departments

        var temp = reportSource.AsQueryable()
            .Include<PassageLog, Region>(x => x.RegionPassIn)
            .Include(x => x.Person)
            .ThenInclude(x => x.Department);
        // An empty People array disables the person filter; otherwise only the listed PersonIds
        // stay. The department filter below works the same way on the person's DepartmentId.
        var byPeople = temp.Where(x => baseFilter.People.Length == 0 || baseFilter.People.Contains(x.PersonId));
        var byDepartments = byPeople.Where(x => baseFilter.Departments.Length == 0 || baseFilter.Departments.Contains(x.Person.DepartmentId));

        // Выбираем только нужные поля для эффективности
        var projected = byDepartments
            .Select(p => new
            {
                PersonId = p.PersonId,
                DepartmentId = p.Person.DepartmentId,
                RegionPassInId = p.RegionPassInId,
                RegionPassOutId = p.RegionPassOutId,
                RegionName = p.RegionPassIn.Name,
                DepartmentName = p.Person.Department.Name,
                Name = p.Person.Name,
                Surname = p.Person.Surname,
                Patronymic = p.Person.Patronymic,
                PassageTime = p.PassageTime,
            });

        // Проходим по каждому сотруднику с ОДНИМ запросом
        var res = projected
            .AsEnumerable()
            .GroupBy((x) => x.PersonId);

        var presences = Array.Empty<Presence>().AsEnumerable();
        // Grouping ran in memory over rows already sorted by PassageTime, and LINQ GroupBy keeps
        // source order. People therefore come in order of their first passage, and each group's
        // rows stay in time order.
        foreach (var person in res)
        {
            var dayInfo = Array.Empty<DayInfo>().AsEnumerable();
            // Groups are never empty, so the first row exists and supplies the person and
            // department fields.
            var pers = person.FirstOrDefault();
            var days = 0;
            var tasks = new List<Task<DayInfo>>();

            // Days are the local calendar dates of PassageTime, and DaysCount below is the number
            // of such dates with at least one row.
            var dayGroups = person.GroupBy(x =>
                  {
                      var pt = x.PassageTime;
                      pt = pt.ToLocalTime();
                      return pt.Date;
                  });
            foreach (var dayPassages in dayGroups)
            {
                days++;
                // Each day is computed on a thread-pool task that reads only its own in-memory
                // group and regionId.
                var task = Task.Run(() =>
                {
                    // Because rows are in time order, this is the day's earliest entry into the
                    // region. With no entry, the person is taken as inside from the start of that
                    // local day.
                    var enter = dayPassages.FirstOrDefault(x => x.RegionPassInId == regionId)?.PassageTime ?? getCurrentStartDay(dayPassages.Key);
                    // This is the latest exit from the region that day. With no exit, the span
                    // runs to the next midnight, or to now when the day is today.
                    var exit = dayPassages.LastOrDefault(x => x.RegionPassOutId == regionId)?.PassageTime ?? getCurrentEndDay(dayPassages.Key);
                    // For example, a first entry at 09:00 and a last exit at 17:30 give 30600
                    // seconds. If the last exit comes before the first entry, such as an exit at
                    // 08:00 and an entry at 09:00 with nothing after, the difference is negative
                    // and is reported as 0.
                    var presence = exit - enter;
                    var totalSeconds = presence.TotalSeconds;
                    return new DayInfo
                    {
                        FirstEnter = enter.ToUniversalTime(),
                        LastExit = exit.ToUniversalTime(),
                        DayTimePresence = totalSeconds < 0 ? 0 : totalSeconds
                    };
                });
                tasks.Add(task);
            }

            // Every day task is awaited before Result is read, so Result does not block here, and
            // the results keep the order of the day groups.
            await Task.WhenAll(tasks);
            dayInfo = [.. tasks.Select(x => x.Result)];

            var presence = new Presence
            {
                PersonId = pers!.PersonId,
                Surname = pers.Surname,
                Name = pers.Name,
                Patronymic = pers.Patronymic,
                RegionId = regionId,
                DepartmentId = pers.DepartmentId,
                DaysCount = days,
                DepartmentName = pers.DepartmentName,
                RegionName = region.Name,
                DayInfos = [.. dayInfo]
            };

            presences = presences.Append(presence);
            pers = null;
            tasks = null;
        }

        var resp = new List<Presence>();
        // Paging runs last over the full list, so Offset 20 and Size 10 return the 21st to 30th
        // person.
        resp.AddRange(presences.Skip(filter.PageToken.Offset).Take(filter.PageToken.Size));

        return new Report<Presence>([.. resp], startTime, DateTime.Now - startTime);
    }

    /// <summary>
    /// Reports, per person and per day, the summed length of the person's stays in the region,
    /// pairing each entry with the next exit. Paging is applied to the person groups before any day
    /// is computed, so only the requested page is processed, though all matching rows are still
    /// read from the database first.
    /// </summary>
    public async Task<Report<Presence>> ReportPresence(
        BaseFilter baseFilter,
        Guid regionId,
        ReportFilter filter,
        CancellationToken token)
    {
        var startTime = DateTime.Now;

        // Устанавливаем таймаут для команды
        Context.Database.SetCommandTimeout(TimeSpan.FromSeconds(3600));

        // Получаем регион напрямую (не зависит от person'а)
        var region = await Context.Regions
            .Where(x => x.Id == regionId)
            .FirstAsync();

        // Базовый запрос для получения всех событий
        var reportSourceTemp = Context.PassageLogs
            .AsNoTracking()
            .Where(x => x.PassageTime > filter.StartedTime)
            .Where(x => x.PassageTime < filter.EndedTime);

        var reportSource = reportSourceTemp
            .Where(x => x.RegionPassInId == regionId);
        reportSource = reportSourceTemp
            .Where(x => x.RegionPassOutId == regionId)
            .Concat(reportSource);

        // Сортируем
        reportSource = reportSource.OrderBy(pl => pl.PassageTime);

        // Фильтруем по people и departments

        var temp = reportSource.AsQueryable()
            .Include<PassageLog, Region>(x => x.RegionPassIn)
            .Include(x => x.Person)
            .ThenInclude(x => x.Department);
        var byPeople = temp.Where(x => baseFilter.People.Length == 0 || baseFilter.People.Contains(x.PersonId));
        var byDepartments = byPeople.Where(x => baseFilter.Departments.Length == 0 || baseFilter.Departments.Contains(x.Person.DepartmentId));

        // Выбираем только нужные поля для эффективности
        var projected = byDepartments.Select(x => new
        {
            PersonId = x.PersonId,
            DepartmentId = x.Person.DepartmentId,
            RegionPassInId = x.RegionPassInId,
            RegionPassOutId = x.RegionPassOutId,
            RegionName = x.RegionPassIn.Name,
            DepartmentName = x.Person.Department.Name,
            Name = x.Person.Name,
            Surname = x.Person.Surname,
            Patronymic = x.Person.Patronymic,
            PassageTime = x.PassageTime,
        });

        // Проходим по каждому сотруднику с ОДНИМ запросом
        var personPassages = projected.AsEnumerable()
            .GroupBy(x => x.PersonId)
            .Skip(filter.PageToken.Offset).Take(filter.PageToken.Size);

        var presences = Array.Empty<Presence>().AsEnumerable();

        // People arrive in order of first passage, because in-memory grouping keeps the
        // PassageTime order of the rows.
        foreach (var personGroup in personPassages)
        {
            var firstPassage = personGroup.FirstOrDefault();

            var dayInfos = Array.Empty<DayInfo>().AsEnumerable();
            // This is built before the days are processed, and DaysCount and DayInfos are filled
            // in after the day tasks finish.
            var personPresences = new Presence
            {
                PersonId = firstPassage!.PersonId,
                Surname = firstPassage.Surname,
                Name = firstPassage.Name,
                Patronymic = firstPassage.Patronymic,
                RegionId = regionId,
                DepartmentId = firstPassage.DepartmentId,
                DaysCount = 0,
                DepartmentName = firstPassage.DepartmentName,
                RegionName = region.Name
            };

            var days = 0;
            var tasks = new List<Task<DayInfo>>();

            // Группируем по дням этого сотрудника
            var dayPassages = personGroup.GroupBy(x =>
            {
                var pt = x.PassageTime;
                pt = pt.ToLocalTime();
                return pt.Date;
            });

            foreach (var dayPassage in dayPassages)
            {
                days++;
                var task = Task.Run(() =>
                {
                    // All loaded rows already touch the region, so this keeps the whole day,
                    // sorted again by time. The query is lazy and is enumerated three times below:
                    // by the loop and by the first and last lookups.
                    var regEvents = dayPassage
                        .Where(y => y.RegionPassInId == regionId || y.RegionPassOutId == regionId)
                        .OrderBy(x => x.PassageTime);

                    DateTime? enter = null;
                    DateTime? exit = null;

                    double presence = 0;
                    DateTime? regFirstEntryTime = null, stayStartTime = null;
                    // isInside is null before any event, true after an entry and false after an
                    // exit.
                    bool? isInside = null;
                    foreach (var regEvent in regEvents)
                    {
                        // These are set from the first event only. Enter becomes the start of that
                        // event's calendar day, and exit becomes the day end, or now when the
                        // event is today; both take the day from the event's own Kind.
                        enter ??= getCurrentStartDay(regEvent.PassageTime);
                        exit ??= getCurrentEndDay(regEvent.PassageTime);

                        // A row whose entry side is the region counts as an entry even if its exit
                        // side is the region too.
                        if (regEvent.RegionPassInId == regionId)
                        {
                            // Only the first entry of the day is kept for FirstEnter.
                            regFirstEntryTime ??= regEvent.PassageTime;
                            // An entry starts a stay unless the person is already inside, so the
                            // stay counts from its first entry.
                            if (isInside != true) stayStartTime = regEvent.PassageTime;
                            isInside = true;
                            continue;
                        }
                        // An exit closes the open stay and adds its length. For example, an entry
                        // at 09:00 and an exit at 12:00 add 10800 seconds, and with a second stay
                        // from 13:00 to 18:00 the day totals 28800.
                        if (isInside == true && stayStartTime != null)
                        {
                            exit = regEvent.PassageTime;
                            presence += (regEvent.PassageTime - stayStartTime.Value).TotalSeconds;
                            isInside = false;
                            continue;
                        }
                        // The day's first event is an exit, so the person is taken as inside since
                        // the day start and the time from enter is added. An exit while isInside
                        // is false matches none of the branches and adds nothing.
                        if (isInside == null)
                        {
                            exit = regEvent.PassageTime;
                            presence += (regEvent.PassageTime - enter.Value).TotalSeconds;
                            isInside = false;
                            continue;
                        }
                    }
                    // The day ends while the person is still inside. The open span is closed at
                    // the day end.
                    if (isInside == true && stayStartTime != null)
                    {
                        // The open stay runs to the next midnight after its start, or to now when
                        // it started today.
                        presence += (getCurrentEndDay(stayStartTime.Value) - stayStartTime.Value).TotalSeconds;
                    }

                    var firstEvent = regEvents.FirstOrDefault();
                    // Without an opening entry, FirstEnter falls back to the day start set from
                    // the first event.
                    if (firstEvent == null || firstEvent.RegionPassInId != regionId)
                    {
                        regFirstEntryTime = enter;
                    }

                    var lastEvent = regEvents.LastOrDefault();
                    // When the last event is an exit, its time becomes LastExit. Otherwise exit
                    // keeps the latest exit the loop recorded, such as 12:00 for entry 09:00, exit
                    // 12:00, entry 13:00, or the initial day end when the loop recorded none.
                    if (lastEvent != null && lastEvent.RegionPassOutId == regionId)
                    {
                        exit = lastEvent.PassageTime;
                    }

                    // MinValue appears only when the day had no region events, which leaves enter
                    // and exit null.
                    var dayInfo = new DayInfo
                    {
                        FirstEnter = regFirstEntryTime?.ToUniversalTime() ?? enter?.ToUniversalTime() ?? DateTime.MinValue,
                        LastExit = exit?.ToUniversalTime() ?? DateTime.MinValue,
                        DayTimePresence = presence
                    };

                    return dayInfo;
                });

                tasks.Add(task);
            }

            await Task.WhenAll(tasks);

            // Собираем результаты
            var dayInfosList = new List<DayInfo>();
            dayInfosList.AddRange(tasks.Select(x => x.Result));
            dayInfos = dayInfosList;

            // DaysCount is the number of local dates on which the person has rows.
            personPresences.DaysCount = days;

            personPresences.DayInfos = [.. dayInfosList.ToArray()];
            // Добавляем результат для этого сотрудника
            presences = presences.Append(personPresences);
        }

        var resp = new List<Presence>();
        resp.AddRange(presences);

        return new Report<Presence>([.. resp], startTime, DateTime.Now - startTime);
    }

    /// <summary>
    /// Lists single passages inside the time window for every region, with both region names, and
    /// both window bounds are exclusive. Ordering, filtering and paging all run in SQL, so Offset
    /// and Size count passage rows.
    /// </summary>
    public async Task<Report<PassageRecord>> ReportPassages(
        BaseFilter baseFilter,
        ReportFilter filter,
        CancellationToken token)
    {
        var startTime = DateTime.Now;

        // Устанавливаем таймаут для команды
        Context.Database.SetCommandTimeout(TimeSpan.FromSeconds(3600));

        // Явный, переиспользуемый запрос
        var iq = Context.PassageLogs
            .AsNoTracking()
            .Where(x => x.PassageTime > filter.StartedTime)
            .Where(x => x.PassageTime < filter.EndedTime)
            .OrderBy(pl => pl.PassageTime)
            .Include(x => x.RegionPassIn)
            .Include(x => x.RegionPassOut)
            .Include(x => x.Person)
            .ThenInclude(x => x.Department)
            .Where(x => baseFilter.People.Length == 0 || baseFilter.People.Contains(x.Person.Id))
            .Where(x => baseFilter.Departments.Length == 0 || baseFilter.Departments.Contains(x.Person.DepartmentId))
            .Select(x => new PassageRecord
            {
                DepartmentId = x.Person.DepartmentId,
                DepartmentName = x.Person.Department.Name,
                EnterRegionName = x.RegionPassIn != null ? x.RegionPassIn.Name : "",
                ExitRegionName = x.RegionPassOut != null ? x.RegionPassOut.Name : "",
                Name = x.Person.Name,
                Surname = x.Person.Surname,
                Patronymic = x.Person.Patronymic,
                PassageTime = x.PassageTime,
                PersonId = x.PersonId,
                ReaderUid = x.AccessPointId
            })
            .Skip(filter.PageToken.Offset)
            .Take(filter.PageToken.Size);

        List<PassageRecord> passages = [];
        // AddRange enumerates the query, which runs the SQL synchronously. The method has no
        // await, so its task is already complete when it is returned.
        passages.AddRange(iq);

        return new Report<PassageRecord>([.. passages], startTime, DateTime.Now - startTime);
    }

    /// <summary>
    /// Lists region-person links whose PassageTime lies strictly inside the window, filtered by
    /// people, departments and regions, where an empty array means no restriction on that field.
    /// Ordering by Time and paging run in SQL, so Offset and Size count link rows.
    /// </summary>
    public async Task<Report<PersonRecord>> ReportArea(
        AreaFilter filter,
        ReportFilter baseFilter,
        CancellationToken token)
    {
        var startTime = DateTime.Now;

        // Устанавливаем таймаут для команды
        Context.Database.SetCommandTimeout(TimeSpan.FromSeconds(3600));

        // Явный, переиспользуемый запрос
        var iq = Context.RegionPersonLinks
            .AsNoTracking()
            .Where(x => x.PassageTime > baseFilter.StartedTime)
            .Where(x => x.PassageTime < baseFilter.EndedTime)
            .Include(x => x.Region)
            .Include(x => x.Person)
            .ThenInclude(x => x.Department)
            .Where(x => filter.People.Length == 0 || filter.People.Contains(x.Person.Id))
            .Where(x => filter.Departments.Length == 0 || filter.Departments.Contains(x.Person.DepartmentId))
            .Where(x => filter.Regions.Length == 0 || filter.Regions.Contains(x.RegionId))
            .Select(x => new PersonRecord
            {
                RegionId = x.RegionId,
                RegionName = x.Region.Name,
                DepartmentName = x.Person.Department.Name,
                Name = x.Person.Name,
                Surname = x.Person.Surname,
                Patronymic = x.Person.Patronymic,
                Time = x.PassageTime,
                DepartmentId = x.Person.DepartmentId,
                PersonId = x.Person.Id
            })
            .OrderBy(x => x.Time)
            .Skip(baseFilter.PageToken.Offset)
            .Take(baseFilter.PageToken.Size);
        List<PersonRecord> people = [];
        // Enumerating the query here runs it synchronously, as in ReportPassages.
        people.AddRange(iq);

        return new Report<PersonRecord>([.. people], startTime, DateTime.Now - startTime);
    }

    /// <summary>
    /// This is the row shape for the raw SQL in descDepsByRootId. Its property names match the
    /// RootId and DescendantIds column aliases, and there is one row per root.
    /// </summary>
    public class DepartmentHierarchy
    {
        public Guid RootId { get; set; }
        public Guid[] DescendantIds { get; set; } = null!;
    }

    /// <summary>
    /// Counts distinct people per department among the region-person links of the requested
    /// regions, with no time window. Departments come from the constraints when any are given,
    /// otherwise from filter.Departments. A constraint with UseRecurse adds its whole subtree, and
    /// its root's count is then taken over that subtree.
    /// </summary>
    public async Task<Stat<DepartmentStat>> StatArea(
        AreaFilter filter,
        DepartmentConstraint[] constraints,
        CancellationToken token)
    {
        var startTime = DateTime.Now;

        // Устанавливаем таймаут для команды
        Context.Database.SetCommandTimeout(TimeSpan.FromSeconds(3600));

        // allDeps is the department set for the SQL filter. descDeps maps each constraint's
        // department to the ids its count covers, and anyRecurse tells whether any root needs a
        // subtree count.
        var allDeps = new List<Guid>();
        var descDeps = default(Dictionary<Guid, Guid[]>?);
        var anyRecurse = false;
        if (constraints != null && constraints.Length != 0)
        {
            foreach (var constraint in constraints)
            {
                if (constraint.UseRecurse)
                {
                    anyRecurse = true;
                    // Each recursive constraint issues its own query. The root is appended because
                    // a root id absent from the departments table yields no row, and Distinct
                    // drops the duplicate otherwise. A repeated DepartmentId overwrites the
                    // earlier dictionary entry.
                    var descendants = await descDepsByRootId([constraint.DepartmentId]);
                    var descendant = descendants.ToArray()
                        .SelectMany((x) => x.Value)
                        .Append(constraint.DepartmentId)
                        .Distinct().ToArray();
                    allDeps.AddRange(descendant);
                    descDeps ??= [];
                    descDeps[constraint.DepartmentId] = descendant;
                    continue;
                }
                allDeps.Add(constraint.DepartmentId);
                descDeps ??= [];
                // A non-recursive constraint covers only its own department, so its later subtree
                // count equals its own count.
                descDeps[constraint.DepartmentId] = [constraint.DepartmentId];
            }
        }
        else
        {
            // Without constraints no subtree is expanded and descDeps stays null, so the recursion
            // step below is skipped.
            allDeps.AddRange(filter.Departments);
        }

        // Создаем LIST, чтобы получить все люди из разных отделов
        List<DepartmentStat> departments = [];

        var iq = Context.RegionPersonLinks
            .AsNoTracking()
            .Include(x => x.Region)
            .Include(x => x.Person)
            .ThenInclude(x => x.Department)
            .Where(x => filter.Regions.Length == 0 || filter.Regions.Contains(x.RegionId));

        // An empty allDeps, which comes from no constraints and no filter departments, keeps every
        // department. Only person and department ids are loaded, so the counts below run in
        // memory.
        var personDepartments = await iq
            .Where(x => filter.People.Length == 0 || filter.People.Contains(x.Person.Id))
            .Where(x => allDeps.Count == 0 || allDeps.Contains(x.Person.DepartmentId)) // <- Ищем только указанные отделы.
            .Select(x => new
            {
                PersonId = x.PersonId,
                DepartmentId = x.Person.DepartmentId,
            })
            .ToArrayAsync(token);

        var grouped = personDepartments.GroupBy(x => x.DepartmentId);

        // A person linked to several regions is counted once in their department. For example, two
        // links for one person and one link for another give PeopleCount 2.
        departments = [.. grouped.Select(g => new DepartmentStat
        {
            Id = g.Key,
            PeopleCount = g.Select(x => x.PersonId).Distinct().Count()
        })];

        // если был рекурс: вычислим «свои» без потомков и добавим корням
        if (anyRecurse && descDeps != null)
        {
            // Every entry of descDeps is rewritten here, not only the recursive ones. For a root R
            // holding person A and a child C holding B and D, R's count becomes 3 while C keeps
            // its own 2, so a sum over all entries would count B and D twice.
            foreach (var kv in descDeps)
            {
                var parentId = kv.Key;
                var allIds = kv.Value; // включая parent и его потомков

                var subtreeCount = personDepartments
                    .Where(x => allIds.Contains(x.DepartmentId))
                    .Select(x => x.PersonId).Distinct().Count();

                // A root with no links of its own has no entry yet, so it is added with the
                // subtree count.
                var idx = departments.FindIndex(x => x.Id == parentId);
                if (idx >= 0)
                {
                    var cur = departments[idx];
                    cur.PeopleCount = subtreeCount; // заменяем намеренно
                    departments[idx] = cur;
                }
                else
                {
                    departments.Add(new DepartmentStat { Id = parentId, PeopleCount = subtreeCount });
                }
            }
        }

        // Count() по строкам пересечений, НЕ распределенное кол-во!
        var count = await iq.CountAsync(token);
        // Passes the current time and the elapsed time since startTime alongside the count and the
        // department entries.
        return new Stat<DepartmentStat>(
            count,
            [.. departments],
            DateTime.Now,
            DateTime.Now - startTime);
    }

    /// <summary>
    /// Lists changes from DynamicContext created strictly inside the window, ordered by CreatedAt
    /// and paged in SQL. CreatedAt fills two of the AuditInfo arguments.
    /// </summary>
    public async Task<Report<AuditInfo>> ReportAudit(
        ReportFilter filter,
        CancellationToken token)
    {
        var startTime = DateTime.Now;

        // Устанавливаем таймаут для команды
        Context.Database.SetCommandTimeout(TimeSpan.FromSeconds(3600));

        var iq = DContext.DynamicChanges
            .Where(x => x.CreatedAt > filter.StartedTime)
            .Where(x => x.CreatedAt < filter.EndedTime)
            .OrderBy(pl => pl.CreatedAt)
            .Select(x => new AuditInfo(x.ChangeType, x.OldOne, x.NewOne, x.CreatedAt, x.CreatedAt))
            .Skip(filter.PageToken.Offset)
            .Take(filter.PageToken.Size);

        List<AuditInfo> auditInfos = [];
        auditInfos.AddRange(iq);

        return new Report<AuditInfo>([.. auditInfos], startTime, DateTime.Now - startTime);
    }

    // Запрос с recursive CTE для всех потомков по departments
    private async Task<Dictionary<Guid, Guid[]>> descDepsByRootId(Guid[] rootIds)
    {
        // The root ids travel as one JSON array string. As a FormattableString passed to SqlQuery,
        // each interpolated value becomes a database parameter, and the SQL unpacks it with
        // jsonb_array_elements_text and casts each element to uuid.
        var rootIdsArray = JsonSerializer.Serialize(rootIds);

        // The anchor selects each root itself at level 0, and each recursive step adds departments
        // whose department_id column points at a department already found, descending at most 30
        // levels below the root. Ordering array_agg by path puts each department before its
        // descendants. A root id missing from departments produces no row.
        FormattableString sql = $"""
        WITH RECURSIVE root_ids AS (
            SELECT 
                jsonb_array_elements_text({rootIdsArray}::jsonb)::uuid as root_id
        ),
        children AS (
            SELECT 
                d.id,
                d.department_id as parent_id,
                r.root_id,
                0 as level,
                ARRAY[d.id] as path
            FROM departments d
            INNER JOIN root_ids r ON r.root_id = d.id
            
            UNION ALL
            
            SELECT 
                d.id,
                d.department_id,
                c.root_id,
                c.level + 1,
                c.path || d.id
            FROM departments d
            INNER JOIN children c ON c.id = d.department_id
            WHERE c.level < 30
        )
        SELECT 
            root_id as RootId,
            array_agg(id ORDER BY path) as DescendantIds
        FROM children
        GROUP BY root_id
    """;

        // The query runs on the shared Context, so its command timeout is whatever the caller set.
        var result = await Context.Database
            .SqlQuery<DepartmentHierarchy>(sql)
            .ToListAsync();

        // GROUP BY root_id gives one row per root, so the keys are unique, and a null array
        // becomes an empty one.
        return result.ToDictionary(
            x => x.RootId,
            x => x.DescendantIds ?? Array.Empty<Guid>()
        );
    }
}

/*
 * Links people to departments or removes them, staging every change in the EF Core context without
 * saving it here. Link looks up each department among the tracked entities first, then through
 * Find. For every mapped person it marks only DepartmentId as modified. Unlink marks the mapped
 * people for deletion.
 */
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;
using Microsoft.EntityFrameworkCore;

namespace ixraren.data.am.module.repositories.implements
{
    internal class DepartmentPersonLinkRepository : IDepartmentPersonLinkRepository
    {
        private AmContext _context;
        private IMapper _mapper;

        public DepartmentPersonLinkRepository(AmContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        public async ValueTask Link(CancellationToken token, params DepartmentPeopleOutput[] models)
        {
            foreach(var item in models
                        .Select(x => {
                            // The Local view is checked first so an already tracked department
                            // needs no lookup; Find then covers untracked ones.
                            var department = _context.Departments.Local.FirstOrDefault(l => l.Id == x.Id);
                            department ??= _context.Departments.Find(x.Id);

                            return new
                            {
                                Parent = department,
                                Children = x.People
                            };
                        })
            ) {
                // Ids that match no department are skipped silently, along with their people.
                if (item.Parent is null) continue;

                foreach(var child in item.Children)
                {
                    var mapped = _mapper.Map<Person>(child);
                    var att = _context.People.Attach(mapped);
                    // Attach marks an entity Added when its key is unset, so such a person is left
                    // unlinked.
                    if (att.State is EntityState.Added) continue;
                    
                    mapped.DepartmentId = item.Parent.Id;
                    // Only DepartmentId is flagged, so an update writes that column alone and
                    // ignores the other mapped values.
                    att.Property(x => x.DepartmentId).IsModified = true;
                }

            }
        }

        public async ValueTask Unlink(CancellationToken token, params DepartmentPeopleOutput[] models)
        {
            var ps = models.SelectMany(x => x.People);
            var mapped = _mapper.Map<Person[]>(ps);

            // Each person is marked Deleted, so saving removes the rows rather than clearing
            // DepartmentId.
            _context.People.RemoveRange(mapped);
        }
    }
}

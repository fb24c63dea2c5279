/*
 * Moves departments under a parent department and deletes child departments, staging the changes
 * in the shared context without saving. Link resolves each parent and re-points each listed
 * child's DepartmentId to it; Unlink removes the listed children.
 */
using Microsoft.EntityFrameworkCore;
using ixraren.data.am.module.db;
using ixraren.data.am.module.models;
using ixraren.data.am.module.repositories.implements;
using ixraren.data.am.module.repositories.interfaces;
using AutoMapper;

namespace ixraren.data.am.module.repositories.implements
{
    /// <summary>
    /// Pairs a parent department Id with the child departments to link or unlink under it.
    /// </summary>
    public record DepartmentDepartmentsOutput
    {
        required public Guid Id { get; init; }
        public DepartmentOutput[] Departments { get; init; } = [];
    }

    internal class DepartmentDepartmentLinkRepository : IDepartmentDepartmentLinkRepository
    {
        private readonly AmContext _context;
        private readonly IMapper _mapper;

        public DepartmentDepartmentLinkRepository(AmContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        public async ValueTask Link(CancellationToken token, params DepartmentDepartmentsOutput[] models)
        {
            // The Select is lazy, so each parent lookup runs inside the loop below. Find queries
            // the database synchronously when the parent is not tracked.
            var links = models.Select(x =>
            {
                var parentEntity = _context.Departments.Local.FirstOrDefault(l => l.Id == x.Id)
                                   ?? _context.Departments.Find(x.Id);
                return (Parent: parentEntity, Children: x.Departments);
            });
            foreach (var x in links)
            {
                // A parent that cannot be found is skipped along with all its children.
                if (x.Parent != null)
                    foreach (var child in x.Children)
                    {
                        var dept = _mapper.Map<Department>(child);
                        var entry = _context.Departments.Attach(dept);
                        // Attach leaves a child with a set key Unchanged, and only its parent
                        // reference is then flagged modified, so saving updates that one column
                        // instead of overwriting the child with the mapped output. A child that
                        // Attach marks Added is left to be inserted.
                        if (entry.State != EntityState.Added)
                        {
                            dept.DepartmentId = x.Parent.Id;
                            entry.Property(x => x.DepartmentId).IsModified = true;
                        }
                    }
            }
        }

        public async ValueTask Unlink(CancellationToken token, params DepartmentDepartmentsOutput[] models)
        {
            // Deletes the listed child departments themselves; the parent Id on each model is not
            // consulted.
            var departments = models.SelectMany(x => x.Departments);
            var entities = _mapper.Map<Department[]>(departments);
            _context.Departments.RemoveRange(entities);
        }
    }
}

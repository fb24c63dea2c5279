/*
 * Supplies EntryType for a property scheme from the mapping state rather than from the source
 * descriptor. When the caller passes a PropertyEntryTypes value as state, its integer value is
 * used; otherwise the result is 0.
 */
using AutoMapper;
using ixraren.data.am.module.models;

namespace ixraren.interactions.am.module.mapper;

internal class EntryTypeResolver : IValueResolver<Ixraren.Am.PropertyDescriptor, PropertySchemeOutput, int>
{
	public int Resolve(Ixraren.Am.PropertyDescriptor source, PropertySchemeOutput destination, int destMember, ResolutionContext context)
	{
		PropertyEntryTypes entryType;
		if (context.State is PropertyEntryTypes)
		{
			entryType = (PropertyEntryTypes)context.State;
		}
		else
		{
			return 0;
		}

		return (int)entryType;
	}
}

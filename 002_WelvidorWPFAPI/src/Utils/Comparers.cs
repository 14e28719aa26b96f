/*
 * Orders SimpleItemVM items by Priority, ascending, or descending when the constructor flag is
 * false.
 */
using Welvidor.WPFAPI.ViewModels;
using System.Collections.Generic;

namespace Welvidor.WPFAPI.Utils;

public class PriorityComparer(bool isAscending) : IComparer<SimpleItemVM>
{
    private readonly bool ascending = isAscending;

    public int Compare(SimpleItemVM a, SimpleItemVM b)
        => (ascending ? 1 : -1) * (a.Priority - b.Priority);
}

using System.Collections;
using System.ComponentModel;

namespace Welvidor.WPFAPI.Utils;

/// <summary>
/// Compares the values at the sort member path of two items with a column's custom sorter.
/// </summary>
public class DataGridSortComparer(IComparer comparer, ListSortDirection direction, string sortMemberPath) : IComparer
{
    public int Compare(object x, object y)
    {
        var result = comparer.Compare(ValueOf(x), ValueOf(y));
        // Negating reverses the order for descending, e.g. a result of 3 becomes -3.
        return direction == ListSortDirection.Descending ? -result : result;
    }

    object ValueOf(object item)
    {
        if (string.IsNullOrEmpty(sortMemberPath))
        {
            return item;
        }
        foreach (var name in sortMemberPath.Split('.'))
        {
            // Walks a dotted path such as "Address.City" one public property at a time. A null
            // value or missing property yields null instead of throwing.
            item = item?.GetType().GetProperty(name)?.GetValue(item);
        }
        return item;
    }
}

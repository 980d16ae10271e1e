/*
 * Keeps items that carry their own SortOrder and moves one item to a new position. It renumbers
 * the items between the old and new places and reports each changed item, the moved one included,
 * through a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renrenex.Shared
{
    public class SortableList<T> : List<T> where T : ISortable
    {
        //*****************************************************
        // Constructor
        //*****************************************************
        public SortableList() : base()
        {

        }

        public SortableList(IEnumerable<T> list) : base(list)
        {

        }

        //*****************************************************
        // Interface
        //*****************************************************
        public void Move(T source, int destination, Action<T> sortUpdated)
        {
            // For a smaller destination, items in [destination, old) gain 1, so moving 5 to 2
            // turns 2,3,4 into 3,4,5. For a larger one, items in (old, destination] lose 1, so
            // moving 2 to 5 turns 3,4,5 into 2,3,4.
            int l_StartIndex = destination;

            int l_EndIndex = source.SortOrder;

            int l_AddValue = 1;

            if (l_StartIndex > l_EndIndex)
            {
                l_StartIndex = source.SortOrder + 1;
                l_EndIndex = destination + 1;
                l_AddValue = -1;
            }

            foreach (var l_sortable in this.Where(fun => fun.SortOrder >= l_StartIndex && fun.SortOrder < l_EndIndex))
            {
                var l_Item = l_sortable;
                l_Item.SortOrder = l_Item.SortOrder + l_AddValue;
                sortUpdated?.Invoke(l_Item);
            }

            source.SortOrder = destination;
            sortUpdated?.Invoke(source);

            // Reinserts the item before the first item with a larger SortOrder, or appends it,
            // which keeps the list sorted only if it was sorted before the call.
            Remove(source);

            for (int index = 0; index < this.Count; index++)
            {
                var l_Item = this[index];

                if (l_Item.SortOrder > destination)
                {
                    Insert(index, source);
                    break;
                }
                else if (index + 1 == this.Count)
                {
                    Add(source);
                    break;
                }
            }

            // When the source was the only item, the loop above never runs, so the item is added
            // back here.
            if (Count == 0)
                Add(source);

            source.SortOrder = destination;
        }
    }
}

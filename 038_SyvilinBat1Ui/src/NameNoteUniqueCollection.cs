/*
 * Keeps NameNote items unique by name: adding an item whose name is already present only
 * overwrites that item's note, any other item is appended and the list re-sorted by name, and
 * GetNote looks a note up by exact name.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat1.Library.Device.Models;

namespace Syvilin.Bat1.Ui
{
    /// <summary>
    /// Collection of unique names with notes.
    /// Item with same name cannot be duplicated in this collection.
    /// </summary>
    public class NameNoteUniqueCollection : List<NameNote>
    {
        /// <summary>
        /// This Add hides List&lt;NameNote&gt;.Add rather than overriding it, so the name check
        /// runs only for calls made through this type; calls through a List&lt;NameNote&gt;
        /// reference, AddRange or Insert add items directly.
        /// </summary>
        public void Add(NameNote newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException(nameof(newItem));
            }

            foreach (var item in this)
            {
                if (item.Name == newItem.Name)
                {
                    // On a duplicate name the existing item keeps its place and takes the new
                    // note, and newItem itself is discarded; no re-sort is needed because the name
                    // did not change.
                    item.SetNote(newItem.Note);
                    return;
                }
            }

            base.Add(newItem);

            Sort(NameNote.CompareByName);
        }


        public string GetNote(string name)
        {
            foreach (var item in this)
            {
                if (item.Name == name)
                {
                    return item.Note;
                }
            }

            // An unknown name gives an empty string, not null.
            return "";
        }
    }
}

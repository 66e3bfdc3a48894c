using System;
using System.Collections.Generic;

namespace Syvilin.Bat1.Library.Device.Models.Flock
{
    /// <summary>
    /// Flock list whose Add and Rename keep names unique and the list sorted by name.
    /// </summary>
    public class FlockDefinitionList
    {
        #region Seznam hejn

        //Seznam hejn
        public List<FlockDefinition> List { get; } = new List<FlockDefinition>();

        // Kontrola platnosti hejna
        public bool CheckIndex(int index)
        {
            return index >= 0 && index < List.Count;
        }

        // Kontrola existence stejného hejna
        public bool Exists(string name)
        {
            // Names are compared case-sensitively with ==.
            return List.Exists(flockDefinition => flockDefinition.Name == name);
        }

        // Uspořádání seznamu hejn podle názvu
        public void SortByName()
        {
            List.Sort(FlockDefinition.CompareByName);
        }

        //Uspořádání seznamu hejn podle začátku odchovu
        public void SortByTime()
        {
            List.Sort(FlockDefinition.CompareByTime);
        }
        #endregion

        #region Úprava hejn

        // Kontrola názvu hejna
        public static bool CheckName(string name)
        {
            // Null, empty and whitespace-only names are rejected.
            return !string.IsNullOrWhiteSpace(name);
        }

        // Přidání hejna do seznamu
        public bool Add(FlockDefinition flockDefinition)
        {
            // A null flock throws. An invalid or duplicate name returns false and leaves the list
            // unchanged.
            if (flockDefinition == null) throw new ArgumentNullException(nameof(flockDefinition));

            //Ověřování duplicity jména hejna a neplatný název
            if (!CheckName(flockDefinition.Name)) return false;

            //Název hejna již existuje?
            if (Exists(flockDefinition.Name)) return false;

            //Uložení nového hejna do seznamu a jeho uspořádání podle názvu
            List.Add(flockDefinition);
            // After sorting, indexes read before the Add may point to a different flock.
            SortByName();
            return true;
        }

        // Smazaní hejna
        public void Delete(int index)
        {
            // An index out of range is ignored without an error.
            if (!CheckIndex(index)) return;

            List.RemoveAt(index);
        }

        // Přejmenování hejna
        public bool Rename(int index, string newName)
        {
            //Ověřování existence hejna v seznamu na daném indexu.(pouziti i pro dialog nove hejno)
            if (!CheckIndex(index)) return false;

            //Kotrola neplatného názvu
            if (string.IsNullOrEmpty(newName)) return false;

            //Jméno je shodné, není potřeba nic dělat
            if (List[index].Name == newName) return true;

            //Ověřování duplicity jména hejna - novy nazev uz existuje v seznamu
            if (Exists(newName)) return false;

            //Změna názvu
            List[index].Name = newName;

            //Seřazení seznamu hejn podle názvu
            SortByName();

            // After the sort, the renamed flock may be at a different index than the one passed
            // in.
            return true;
        }
        #endregion

        // Vrací index hejna, -1 = hejno nebylo nalezeno
        public int GetIndex(string name)
        {
            // Returns the first exact, case-sensitive match.
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].Name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        // Vrací hejno podle jména
        public FlockDefinition GetFlockDefinition(string name)
        {
            int index = GetIndex(name);
            // Returns null when no flock has the name.
            return index >= 0 ? List[index] : null;
        }
    }
}

namespace Syvilin.Bat1.Library.Device.Models
{
    using Helpers;

    /// <summary>
    /// Struktura obsahuje jméno (dle limitů USB disku / dle MS Windows: NTFS) a poznámku (dle limitů displeje vah).
    /// </summary>
    public class NameNote
    {
        /// <summary>
        /// Získá jméno (dle limitů USB disku / MS Windows: NTFS).
        /// </summary>
        public string Name { get; private set; } = string.Empty;

        /// <summary>
        /// Získá poznámku (dle limitů displeje vah).
        /// </summary>
        public string Note { get; private set; } = string.Empty;

        /// <summary>
        /// A name or note that fails its check is dropped without error and the property keeps its
        /// empty-string default, so callers cannot tell from the constructor whether the input was
        /// accepted.
        /// </summary>
        public NameNote(string name, string note)
        {
            if (CheckValue.CheckScaleName(name))
            {
                Name = name;
            }

            if (CheckValue.CheckScaleText(note))
            {
                Note = note;
            }
        }

        /// <summary>
        /// Nastaví nové jméno souboru, pokud splňuje limity USB disku / MS Windows: NTFS.
        /// </summary>
        /// <param name="newName">Nové jméno souboru.</param>
        /// <returns>Vrací true, pokud nastavené jméno splňuje limity.</returns>
        public bool Rename(string newName)
        {
            // On failure the old name is kept unchanged and the caller gets false.
            if (!CheckValue.CheckScaleName(newName))
            {
                return false;
            }

            Name = newName;
            return true;
        }

        /// <summary>
        /// Nastaví nové jméno souboru. Platí jen pro verze 9.2x a vyšší, kterým předchází znak 'U' v názvu souboru.
        /// </summary>
        public void RenameUnicode(string newName)
        {
            // No CheckScaleName check here, so any string, including null, is stored as the name.
            Name = newName;
        }

        /// <summary>
        /// Nastaví novou poznámku, pokud splňuje limity displeje vah.
        /// </summary>
        /// <param name="newNote">Nová poznámka.</param>
        /// <returns>Vrací true, pokud nastavená poznámka splňuje limity.</returns>
        public bool SetNote(string newNote)
        {
            // On failure the old note is kept unchanged and the caller gets false.
            if (!CheckValue.CheckScaleText(newNote))
            {
                return false;
            }

            Note = newNote;
            return true;
        }

        /// <summary>
        /// Komparátor, porovnávací funkce při řazení struktur NameNote podle jména.
        /// </summary>
        /// <param name="x">První objekt typu NameNote.</param>
        /// <param name="y">Druhý objekt typu NameNote.</param>
        /// <returns>
        /// Menší než nula (x &lt; y), nula (x = y), větší než nula (x &gt; y).
        /// </returns>
        public static int CompareByName(NameNote? x, NameNote? y)
        {
            // Nulls sort first: null versus a named entry gives -1, two nulls compare equal.
            if ((x == null) && (y == null))
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Ordinal comparison is case-sensitive and culture-independent, so "b" sorts after
            // "Z".
            return string.CompareOrdinal(x.Name, y.Name);
        }

        /// <summary>
        /// Doplněk pro přepisovací metodu ToString.
        /// </summary>
        public override string ToString()
        {
            // A note that is only whitespace is left out, giving just the name, e.g. "F1";
            // otherwise "F1 (\"note\")".
            if (string.IsNullOrWhiteSpace(Note))
            {
                return Name;
            }

            return Name + " (\"" + Note + "\")";
        }
    }
}

/*
 * Keeps the ordered list of fleshing score names and adds, renames and deletes entries. The list
 * starts as the single name DEFAULT unless a non-empty list is passed in. New names come either
 * from a FormName dialog checked by ValidateExistedScoreName, or automatically: by continuing a
 * numeric sequence, else the first unused single allowed character, else DEFAULT. Both add paths
 * refuse to grow the list past 16 entries. Refusals and invalid names are reported in message
 * boxes, and the caller only receives false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Ui.Forms;

namespace Syvilin.Bat1.Ui
{
    public class FleshingScoreManager
    {
        private const double DefaultNewScoreIncrement = 1.0;
        private const string DefaultFleshingScoreName = "DEFAULT";
        private const int MaxFleshingScoresCount = 16;
        public List<string> FleshingScores { get; set; } = new List<string> { DefaultFleshingScoreName };

        /// <summary>
        /// Copy of the allowed characters, used to list the permitted special characters in error
        /// messages.
        /// </summary>
        private static readonly List<char> validInputLetters = WeightSortingConfig.InputNameCharacters.ToList();
        /// <summary>
        /// Index just after 'Z'; the error text lists only characters from here on. If 'Z' is
        /// absent, IndexOf gives -1, so this is 0 and the whole list is shown.
        /// </summary>
        private static readonly int specialLettersStartIndex = validInputLetters.IndexOf('Z') + 1;

        public FleshingScoreManager(IEnumerable<string> scores = null)
        {
            // A null or empty sequence keeps the default list; otherwise the names are copied as
            // given, without validation.
            if (scores != null && scores.Any())
            {
                FleshingScores = new List<string>(scores);
            }
        }

        /// <summary>
        /// The auto name is not run through validation; it is unique unless the DEFAULT fallback is
        /// already taken.
        /// </summary>
        public bool AddWithAutoName()
        {
            if (FleshingScores.Count >= MaxFleshingScoresCount)
            {
                _ = MessageBox.Show(Properties.Resources.FleshingScoreMaximumCountReached, Properties.Resources.ERROR, MessageBoxButtons.OK);
                return false;
            }

            FleshingScores.Add(GetNewFleshingScoreName());
            return true;
        }

        public bool AddWithQueryForName()
        {
            if (!GetNewName(out var newName))
            {
                return false;
            }

            FleshingScores.Add(newName);
            return true;
        }

        /// <summary>
        /// Only an index at or past the end returns false; a negative index reaches the list
        /// indexer.
        /// </summary>
        public bool Rename(int index)
        {
            if (index >= FleshingScores.Count)
            {
                return false;
            }

            var name = FleshingScores[index];
            // Passing the index lets the entry keep its current name in the uniqueness check.
            if (!ShowNameDialog(ref name, index))
            {
                return false;
            }

            FleshingScores[index] = name;
            return true;
        }

        public bool Delete(int index)
        {
            // Removes the first entry equal to the name at index, which is that entry as long as
            // names are unique.
            return index < FleshingScores.Count && FleshingScores.Remove(FleshingScores.ElementAt(index));
        }

        /// <summary>
        /// Checks, in order, that the name is not blank, has at most 15 characters, uses only
        /// allowed characters and matches no other entry. Here index is the entry being renamed, or
        /// -1 for a new name, so any existing match fails.
        /// </summary>
        public bool ValidateExistedScoreName(string name, int index, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(name))
            {
                errorMessage = Properties.Resources.CategoryNameEmpty;
                return false;
            }

            if (name.Length > 15)
            {
                errorMessage = Properties.Resources.CategoryNameTooLong;
                return false;
            }

            foreach (var character in name)
            {
                if (!WeightSortingConfig.InputNameCharacters.Contains(character))
                {
                    errorMessage = string.Format(Properties.Resources.ContainsInvalidCharacter, character) + "\n"
                                   + string.Format(Properties.Resources.PermittedCharacters, string.Join(",", validInputLetters.GetRange(specialLettersStartIndex, validInputLetters.Count - specialLettersStartIndex)));
                    return false;
                }
            }

            var indexOfFleshingScore = GetFleshingScoreIndex(name);

            // A match at the caller's own index is the entry's current name and is accepted.
            if (indexOfFleshingScore >= 0 && indexOfFleshingScore != index)
            {
                errorMessage = Properties.Resources.NameIsNotUnique;
                return false;
            }

            return true;
        }

        private bool GetNewName(out string name)
        {
            name = string.Empty;
            if (FleshingScores.Count >= MaxFleshingScoresCount)
            {
                _ = MessageBox.Show(Properties.Resources.FleshingScoreMaximumCountReached, Properties.Resources.ERROR, MessageBoxButtons.OK);
                return false;
            }

            return ShowNameDialog(ref name, -1);
        }

        private bool ShowNameDialog(ref string name, int index)
        {
            using (var form = new FormName(Properties.Resources.FleshingScore, name, true) { CustomFilter = WeightSortingConfig.InputNameCharacters })
            {
                // Cancelling returns false without touching name. An invalid entry shows the error
                // and returns false without reopening the dialog.
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                if (!ValidateExistedScoreName(form.EnteredName, index, out string errormessage))
                {
                    _ = MessageBox.Show(errormessage, Properties.Resources.ERROR, MessageBoxButtons.OK);
                    return false;
                }

                name = form.EnteredName;

                return true;
            }
        }

        private string GetNewFleshingScoreName()
        {
            if (!TryGetNewFleshingScoreAsNumber(out var name))
            {
                return GetFirstFreeFleshingScoreName();
            }

            return name;
        }

        /// <summary>
        /// Continues a numeric sequence from the last two entries: ["1", "2.5"] gives a step of 1.5
        /// and "4", and a single numeric entry "3" gives "4" with the default step of 1. The step
        /// is absolute, so ["5", "3"] yields "5", which exists, and the method returns false. It
        /// also returns false for an empty list or a non-numeric last entry.
        /// </summary>
        private bool TryGetNewFleshingScoreAsNumber(out string name)
        {
            name = string.Empty;
            var count = FleshingScores.Count;

            if (count == 0)
            {
                return false;
            }

            if (double.TryParse(FleshingScores.LastOrDefault(), NumberStyles.Any, CultureInfo.InvariantCulture, out var lastValue))
            {
                var increment = DefaultNewScoreIncrement;
                if (count > 1 && double.TryParse(FleshingScores.ElementAt(count - 2), NumberStyles.Any, CultureInfo.InvariantCulture, out var firstValue))
                {
                    increment = Math.Abs(lastValue - firstValue);
                }

                var newValue = (lastValue + increment).ToString(CultureInfo.InvariantCulture);

                if (IsFleshingScoreUnique(newValue))
                {
                    name = newValue;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries each allowed character in order as a one-character name, and returns DEFAULT when
        /// all are taken, even if DEFAULT itself exists.
        /// </summary>
        private string GetFirstFreeFleshingScoreName()
        {
            var index = 0;
            var length = WeightSortingConfig.InputNameCharacters.Length;
            var candidate = WeightSortingConfig.InputNameCharacters[index].ToString();
            while (!IsFleshingScoreUnique(candidate))
            {
                if (++index >= length)
                {
                    candidate = DefaultFleshingScoreName;
                    break;
                }

                candidate = WeightSortingConfig.InputNameCharacters[index].ToString();
            }

            return candidate;
        }

        private bool IsFleshingScoreUnique(string name)
        {
            return GetFleshingScoreIndex(name) < 0;
        }

        /// <summary>
        /// Uses exact, case-sensitive comparison and returns the first match or -1.
        /// </summary>
        private int GetFleshingScoreIndex(string name)
        {
            var count = FleshingScores.Count;
            for (var index = 0; index < count; index++)
            {
                if (FleshingScores.ElementAt(index) == name)
                {
                    return index;
                }
            }

            return -1;
        }
    }
}

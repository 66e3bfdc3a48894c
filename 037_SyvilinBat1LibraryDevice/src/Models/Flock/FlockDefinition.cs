using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Syvilin.Bat1.Models.Statistics;
using Syvilin.Bat1.Library.Device.Helpers;
using Syvilin.Bat1.Library.Device.Models.Curve;

namespace Syvilin.Bat1.Library.Device.Models.Flock
{
    /// <summary>
    /// A flock with its weighing files, optional curves and a start day. Id is -1 until one is set
    /// or copied.
    /// </summary>
    public class FlockDefinition
    {
        #region Konstruktory

        // Konstruktor pro databázi
        public FlockDefinition()
        {
            Name = "";
            Note = "";
            CurveDefault = null;
            CurveFemales = null;
            // The day count for the first weighing starts at 1, not 0.
            StartedDay = 1;
            FlockFileList = new List<FlockFile>();
            Id = -1;
        }

        // Konstruktor pro přidání hejna
        public FlockDefinition(string name)
            : this()
        {
            Name = name;
        }

        // Konstruktor kopie pro soubor
        public FlockDefinition(FlockDefinition sourceFlockDefinition, bool copyId)
        {
            if (sourceFlockDefinition == null) throw new ArgumentNullException(nameof(sourceFlockDefinition));

            Name = sourceFlockDefinition.Name;
            Note = sourceFlockDefinition.Note;
            // Each curve is copied so edits to this flock's curves leave the source unchanged.
            // CopyCurve keeps the source curve Id.
            CurveDefault = CopyCurve(sourceFlockDefinition.CurveDefault);
            CurveFemales = CopyCurve(sourceFlockDefinition.CurveFemales);
            StartedDay = sourceFlockDefinition.StartedDay;
            // The list itself is new, so adding or removing files here does not change the source
            // flock's list.
            FlockFileList = new List<FlockFile>(sourceFlockDefinition.FlockFileList);
            // Without copyId the copy gets -1, like a newly created flock.
            Id = copyId ? sourceFlockDefinition.Id : -1;
        }

        // Copy Curve
        private Curve.Curve CopyCurve(Curve.Curve sourceCurve)
        {
            // The Curve copy constructor sets Id to -1, so the source Id is put back here.
            return sourceCurve == null
                ? null
                : new Curve.Curve(sourceCurve) { Id = sourceCurve.Id };
        }

        #endregion

        #region Seznam souborů

        // Kontrola platnosti souboru
        public bool CheckIndex(int index)
        {
            return index >= 0 && index < FlockFileList.Count;
        }

        // Uspořádání hejna podle od
        private void Sort()
        {
            // Started reads entry 0, so the list is kept in FlockFile.CompareByFrom order after
            // every add.
            FlockFileList.Sort(FlockFile.CompareByFrom);
        }

        // Přidání hejna do souboru
        public bool Add(string fileName, DateTime from, DateTime to)
        {
            // The file name must be non-empty and use only characters the older scales accept. A
            // range with from equal to to is allowed.
            if (!CheckValue.CheckScaleName(fileName)) return false;
            if (from > to) return false;

            // Přidání a uspořádání souborů podle data od
            FlockFileList.Add(new FlockFile(fileName, from, to));
            Sort();
            return true;
        }

        // Smazaní souboru hejna
        public void Delete(int index)
        {
            // An index out of range is ignored without an error.
            if (!CheckIndex(index)) return;

            FlockFileList.RemoveAt(index);
        }
        #endregion

        #region Skalární vlastnosti

        //Název hejna
        public string Name { get; set; }

        //Poznámka
        public string Note { get; set; }

        //Datum a čas začátku odchovu
        public DateTime Started => FlockFileList[0].From;

        //Křivka uniformity
        public Curve.Curve CurveDefault;

        //Křivka uniformity pro samice
        public Curve.Curve CurveFemales;

        //Nastavení hmotnosti pro den 1
        public int StartedDay { get; set; }

        #endregion

        #region Data

        //Seznam souborů hejna
        public List<FlockFile> FlockFileList { get; private set; }

        // Tabulka hejna: Id
        public long Id { get; set; }

        #endregion

        #region Porovnání

        // Porovnání při řazení seznamu hejn podle názvu
        public static int CompareByName(FlockDefinition x, FlockDefinition y)
        {
            // string.Compare is culture-sensitive and sorts a null name before any text. The
            // result is reduced to -1, 0 or 1.
            int result = string.Compare(x.Name, y.Name);
            return (result < 0) ? -1 : (result > 0) ? 1 : 0;
        }

        // Porovnání při řazení seznamu hejn podle začátku odchovu
        public static int CompareByTime(FlockDefinition x, FlockDefinition y)
        {
            //Porovnání hejn podle data a času odchovu
            int result = DateTime.Compare(x.Started, y.Started);
            // Started throws ArgumentOutOfRangeException for a flock with no files, so both flocks
            // need at least one file here.
            if (result != 0)
            {
                return result;
            }

            //Porovnání jména hejna při stejném čase odchovu
            return CompareByName(x, y);
        }
        #endregion

        // Vybere křivku uniformity dle vybraného filtru
        public Curve.Curve GetCurve(FilterFlag flag)
        {
            // Every flag other than Female, including Male, selects CurveDefault. Either curve may
            // be null.
            return flag == FilterFlag.Female ? CurveFemales : CurveDefault;
        }

        // Je hejno aktuální?
        public bool IsCurrent()
        {
            foreach (FlockFile flockFile in FlockFileList)
            {
                // A flock is current when any file ends on the date of DateTime.MaxValue, which
                // SetCurrent writes. Only the date part is compared. A flock with no files is
                // never current.
                if (flockFile.To.Date == DateTime.MaxValue.Date) return true;
            }

            return false;
        }

        [SuppressMessage("ReSharper", "LocalVariableHidesMember")]
        private void SetToDate(DateTime toDateTime)
        {
            // Every file gets the same end, and the order is kept. The list is rebuilt with new
            // FlockFile objects instead of changing the existing ones.
            List<FlockFile> list = new List<FlockFile>();
            foreach (FlockFile flockFile in FlockFileList)
            {
                list.Add(new FlockFile(flockFile.FileName, flockFile.From, toDateTime));
            }

            FlockFileList = list;
        }

        // Nastaví aktuální
        public void SetCurrent()
        {
            SetToDate(DateTime.MaxValue);
        }

        // Nastaví uzavřené
        public void SetClosed(DateTime closedDateTime)
        {
            SetToDate(closedDateTime);
        }
    }
}

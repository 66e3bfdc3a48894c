/*
 * Keeps the set of selected flocks as a table that holds only flock ids, each tied to a row in
 * Flocks by a foreign key. Save replaces the whole set with the ids from a FlockDefinitionList,
 * and Delete removes one id.
 */
using Syvilin.Bat1.Library.Device.Models.Flock;
using System.Data.Common;

namespace Syvilin.Bat1.Database.Tables
{
    public class SelectedFlocks : DatabaseTable
    {
        #region --- Konstruktoren ---

        public SelectedFlocks(DatabaseFactory factory)
            : base("SelectedFlocks", factory)
        { }

        #endregion
        #region --- Methoden ---

        public void Create()
        {
            Create(
                "CREATE TABLE " + TableName + " (" +
                "FlockId " + Factory.TypeLong + " PRIMARY KEY," +
                "CONSTRAINT FK_P_Flocks FOREIGN KEY (FlockId) REFERENCES Flocks(FlockId)" +
                ")");
        }

        /// <summary>
        /// Returns the number of rows removed: 0 when the flock wasn't selected.
        /// </summary>
        public int Delete(long flockId)
        {
            using (var command = Factory.CreateCommand("DELETE FROM " + TableName + " WHERE FlockId = @FlockId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@FlockId", flockId));
                return command.ExecuteNonQuery();
            }
        }

        public void Save(FlockDefinitionList flockDefinitionList)
        {
            // Delete everything first and re-write all entries
            Clear();
            
            // One insert command is reused for every entry, with its parameters cleared per row. A
            // duplicate Id in the list breaks the primary key and stops the save partway, after
            // the table was already cleared.
            using (var commandAdd = Factory.CreateCommand(
                "INSERT INTO " + TableName + " VALUES (@FlockId)"))
            {
                foreach (var flockDefinition in flockDefinitionList.List)
                {
                    commandAdd.Parameters.Clear();
                    commandAdd.Parameters.Add(Factory.CreateParameter("@FlockId", flockDefinition.Id));

                    commandAdd.ExecuteNonQuery();
                }
            }
        }

        #endregion
    }
}

/*
 * Stores named weighing categories with low and high limits, each row attached to one parent: a
 * scale config, a file or a weighing. The parent type decides which of the three nullable
 * foreign-key columns is filled. The name ParentType resolves to serves as both the column name
 * and the parameter name. Add, Load and Delete all key on the same pair of id and parent type.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Syvilin.Bat1.Database.Helpers;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Database.Tables
{
    public class Categories : DatabaseTable
    {
        private const string TAB_NAME = "Categories";

        private const string NAME = "Name";
        private const string LOW_LIMIT = "LowLimit";
        private const string HIGH_LIMIT = "HighLimit";

        public Categories(DatabaseFactory factory) : base(TAB_NAME, factory)
        {
        }

        public void Create()
        {
            // Name is limited to 15 characters. The three parent columns are nullable because Add
            // sets only one of them per row.
            var commandText =
                "CREATE TABLE " + TableName + " (" +
                "ScaleConfigId " + Factory.TypeLong + " NULL," +
                "FileId " + Factory.TypeLong + " NULL," +
                "WeighingId " + Factory.TypeLong + " NULL," +
                NAME + " " + Factory.TypeNVarChar + " (" + 15 + ") NOT NULL," +
                LOW_LIMIT + " " + Factory.TypeDouble + "," +
                HIGH_LIMIT + " " + Factory.TypeDouble + "," +
                "CONSTRAINT FK_P_ScaleConfigs FOREIGN KEY (ScaleConfigId) REFERENCES ScaleConfigs(ScaleConfigId)" +
                "CONSTRAINT FK_P_Files FOREIGN KEY (FileId) REFERENCES Files(FileId)" +
                "CONSTRAINT FK_P_Weighings FOREIGN KEY (WeighingId) REFERENCES Weighings(WeighingId))";

            Create(commandText);
        }

        /// <summary>
        /// Null or empty input inserts nothing. One command is prepared and run again for each
        /// category, with its parameters cleared and rebuilt each time, so every row gets the same
        /// parent id.
        /// </summary>
        public void Add(ICollection<WeighingCategory> categories, long id, ParentType type)
        {
            if (categories == null || categories.Count == 0)
            {
                return;
            }

            var typeName = type.ResolveName();

            var commandText =
                $"INSERT INTO {TableName}( {typeName},{NAME}, {LOW_LIMIT}, {HIGH_LIMIT})  VALUES (@{typeName}, @Name, @LowLimit, @HighLimit)";

            using (var command = Factory.CreateCommand(commandText))
            {
                foreach (var category in categories)
                {
                    command.Parameters.Clear();
                    command.Parameters.Add(Factory.CreateParameter("@" + typeName, id));
                    command.Parameters.Add(Factory.CreateParameter("@Name", category.Name));
                    command.Parameters.Add(Factory.CreateParameter("@LowLimit", category.LowLimit));
                    command.Parameters.Add(Factory.CreateParameter("@HighLimit", category.HighLimit));

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the parent has no categories. Rows come back in whatever
        /// order the database returns them.
        /// </summary>
        public ICollection<WeighingCategory> Load(long id, ParentType type)
        {
            var categories = new List<WeighingCategory>();

            var typeName = type.ResolveName();

            var commandText = "SELECT * FROM " + TableName + " WHERE " + typeName + " = @" + typeName;

            using (var command = Factory.CreateCommand(commandText))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@" + typeName, id));

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        categories.Add(ReaderToWeighingCategory(reader));
                    }
                }
            }

            return categories;
        }

        /// <summary>
        /// Returns the number of rows removed, which is 0 when the parent has none.
        /// </summary>
        public int Delete(long id, ParentType type)
        {
            var typeName = type.ResolveName();

            var commandText = $"DELETE FROM {TableName} WHERE {typeName} = @{typeName}";
            using (var command = Factory.CreateCommand(commandText))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@" + typeName, id));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The casts expect Name as a string and both limits as doubles. A NULL limit arrives as
        /// DBNull and makes its cast throw.
        /// </summary>
        private static WeighingCategory ReaderToWeighingCategory(IDataRecord reader)
        {
            var result = new WeighingCategory
            {
                Name = (string)reader[NAME],
                LowLimit = (double)reader[LOW_LIMIT],
                HighLimit = (double)reader[HIGH_LIMIT]
            };

            return result;
        }
    }
}

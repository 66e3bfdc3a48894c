/*
 * Links groups to files through pairs of GroupId and FileId. Add writes one pair per FileId and
 * Delete removes all pairs of a group. LoadFileIndexes turns a group's stored FileIds back into
 * positions within an id list the caller supplies.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace Syvilin.Bat1.Database.Tables
{
    public class GroupFiles : DatabaseTable
    {
        public GroupFiles(DatabaseFactory factory)
            : base("GroupFiles", factory)
        {
        }

        public void Create()
        {
            Create("CREATE TABLE "
                + TableName
                + " ("
                + "GroupId "
                + Factory.TypeLong
                + " NOT NULL"
                + ",FileId "
                + Factory.TypeLong
                + " NOT NULL"
                + ",CONSTRAINT FK_P_Files FOREIGN KEY (FileId)"
                + " REFERENCES Files(FileId)"
                + ")");
        }

        /// <summary>
        /// Inserts one row per id in fileIdList, and an empty list runs no insert. A repeated id
        /// gives a repeated row.
        /// </summary>
        public void Add(long groupId, List<long> fileIdList)
        {
            using (var command = Factory.CreateCommand(
                "INSERT INTO "
                    + TableName
                    + " VALUES"
                    + " (@GroupId, @FileId)"
            ))
            {
                foreach (var fileId in fileIdList)
                {
                    command.Parameters.Clear();
                    command.Parameters.Add(
                        Factory.CreateParameter("@GroupId", groupId));
                    command.Parameters.Add(
                        Factory.CreateParameter("@FileId", fileId));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the number of rows removed.
        /// </summary>
        public int Delete(long groupId)
        {
            using (var command = Factory.CreateCommand(
                "DELETE FROM "
                    + TableName
                    + " WHERE GroupId = @GroupId")
                )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@GroupId", groupId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// For each stored FileId of the group, in reader order, adds that id's index in
        /// fileIdList. For example, stored ids 7 then 9 with fileIdList [9, 4, 7] give [2, 0]. Ids
        /// not in the list are skipped, and an id listed twice in fileIdList maps to its first
        /// index only.
        /// </summary>
        public List<int> LoadFileIndexes(long groupId, List<long> fileIdList)
        {
            using (var command = Factory.CreateCommand(
                "SELECT FileId FROM "
                    + TableName
                    + " WHERE GroupId = @GroupId"
                    )
                )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@GroupId", groupId));
                using (var reader = command.ExecuteReader())
                {
                    var fileIndexList = new List<int>();
                    while (reader.Read())
                    {
                        var fileId = (int)(long)reader["FileId"];
                        var fileIndex = fileIdList.IndexOf(fileId);
                        if (fileIndex >= 0)
                        {
                            fileIndexList.Add(fileIndex);
                        }
                    }

                    return fileIndexList;
                }
            }
        }
    }
}

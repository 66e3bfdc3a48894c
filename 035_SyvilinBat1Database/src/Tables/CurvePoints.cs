/*
 * Stores the day and weight points of growth curves, keyed by the owning curve's id, with no key
 * of their own. Points are written once the curve has an id, loaded back into an existing Curve's
 * PointList, and deleted by curve id. LoadList walks a CurveList and fills each curve's points in
 * place.
 */
using System.Data.Common;
using Syvilin.Bat1.Library.Device.Models.Curve;

namespace Syvilin.Bat1.Database.Tables
{
    public class CurvePoints : DatabaseTable
    {
        public CurvePoints(DatabaseFactory factory) : base("CurvePoints", factory)
        {
        }

        public void Create()
        {
            var commandText =
                "CREATE TABLE " + TableName + " (" +
                "CurveId " + Factory.TypeLong + " NOT NULL," +
                "DayNumber " + Factory.TypeSmallInt + "," +
                "Weight " + Factory.TypeFloat + "," +
                "CONSTRAINT FK_P_Curves FOREIGN KEY (CurveId) REFERENCES Curves(CurveId))";

            Create(commandText);
        }

        /// <summary>
        /// The curve must already carry its database id, for example one returned by Curves.Add.
        /// The INSERT names no columns, so the parameters must follow the table's column order:
        /// CurveId, DayNumber, Weight. Day is narrowed to short to fit the small-int column.
        /// </summary>
        public void Add(Curve curve)
        {
            if (curve.PointList.Count == 0)
            {
                return;
            }

            using (var command = Factory.CreateCommand("INSERT INTO " + TableName + " VALUES (@CurveId, @DayNumber, @Weight)"))
            {
                foreach (var curvePoint in curve.PointList)
                {
                    command.Parameters.Clear();
                    command.Parameters.Add(Factory.CreateParameter("@CurveId", curve.Id));
                    command.Parameters.Add(Factory.CreateParameter("@DayNumber", (short)curvePoint.Day));
                    command.Parameters.Add(Factory.CreateParameter("@Weight", curvePoint.Weight));

                    command.ExecuteNonQuery();
                }
            }
        }

        public int Delete(long curveId)
        {
            var commandText = "DELETE FROM " + TableName + " WHERE CurveId = @CurveId";
            using (var command = Factory.CreateCommand(commandText))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@CurveId", curveId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Weight is read as a double and narrowed to float. DayNumber must come back as a boxed
        /// short.
        /// </summary>
        private CurvePoint ReaderToCurvePoint(DbDataReader reader)
        {
            var result = new CurvePoint
            {
                Day = (short)reader["DayNumber"],
                Weight = (float)(double)reader["Weight"]
            };

            return result;
        }

        /// <summary>
        /// Replaces the curve's existing points rather than adding to them, so a curve with no rows
        /// ends up with an empty list. The ref parameter is never reassigned; only the curve's
        /// PointList changes.
        /// </summary>
        public void Load(ref Curve curve)
        {
            using (var command = Factory.CreateCommand("SELECT * FROM " + TableName + " WHERE CurveId = @CurveId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@CurveId", curve.Id));

                using (var reader = command.ExecuteReader())
                {
                    curve.PointList.Clear();

                    while (reader.Read())
                    {
                        curve.PointList.Add(ReaderToCurvePoint(reader));
                    }
                }
            }
        }

        /// <summary>
        /// Each curve's PointList is filled in place through Load. The local variable is never
        /// reassigned, so the list itself keeps the same entries.
        /// </summary>
        public void LoadList(ref CurveList curveList)
        {
            for (var i = 0; i < curveList.List.Count; i++)
            {
                var curve = curveList.List[i];
                Load(ref curve);
            }
        }
    }
}

/*
 * Stores and reads the data of a weighing program in one SQLite file, through a set of table
 * objects that all share a single DatabaseFactory. Most public methods either open the factory's
 * connection and close it in a finally block, or begin a transaction and then commit it or roll it
 * back on any exception. The private methods whose names end in Raw open nothing themselves, so
 * they can be combined inside one of those transactions. Weighings point to a file and a scale
 * configuration. Samples, manual results, categories and fleshing scores hang off weighings, files
 * or configs by id, and the code deletes and converts them by hand in a fixed order. A new file
 * needs CreateDatabase and then CreateTables, and an older file needs Update before other use.
 */
using Bat1;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;

using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Database.Helpers;
using Syvilin.Bat1.Database.Tables;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Curve;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Flock;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Database
{
	public class Database
    {
		/// <summary>
		/// The one factory handed to every table object. Each table therefore runs its statements
		/// on whatever connection or transaction this factory currently has open.
		/// </summary>
		public DatabaseFactory	Factory				{ get; }
        public string			DatabaseFileName    { get; }

        public Files			FilesTable			{ get; }
		public ScaleConfigs		ScaleConfigsTable	{ get; }
		public Groups			GroupsTable			{ get; }
		public GroupFiles		GroupFilesTable		{ get; }

		public Weighings		WeighingsTable		{ get; }
		public Samples			SamplesTable		{ get; }
		public ManualResults	ManualResultsTable  { get; }
		public Tables.Setup		SetupTable			{ get; }

		public Curves			CurvesTable			{ get; }
		public CurvePoints		CurvePointsTable	{ get; }

		public Flocks			FlocksTable			{ get; }
		public FlockFiles		FlockFilesTable		{ get; }
		public SelectedFlocks	SelectedFlocksTable { get; }

		public Categories		CategoriesTable		{ get; }
		public FleshingScore	FleshingScoresTable	{ get; }

		public Database(string databaseFileName)
		{
			DatabaseFileName    = databaseFileName;

			// The factory must exist before the tables below, because each table's constructor
			// takes it.
			Factory = new DatabaseFactory(SQLiteFactory.Instance, GetConnectionString());
			Factory.SetTypesSqlite();

			FilesTable			= new Files(Factory);
			ScaleConfigsTable	= new ScaleConfigs(Factory);
			GroupsTable			= new Groups(Factory);
			GroupFilesTable		= new GroupFiles(Factory);

			WeighingsTable		= new Weighings(Factory);
			SamplesTable		= new Samples(Factory);
			ManualResultsTable  = new ManualResults(Factory);
			SetupTable			= new Tables.Setup(Factory);

			CurvesTable			= new Curves(Factory);
			CurvePointsTable	= new CurvePoints(Factory);

			FlocksTable         = new Flocks(Factory);
			FlockFilesTable     = new FlockFiles(Factory);
			SelectedFlocksTable = new SelectedFlocks(Factory);

			CategoriesTable		= new Categories(Factory);
			FleshingScoresTable = new FleshingScore(Factory);
		}

		private string GetConnectionString()
		{
			// Text is stored as UTF-8, and DateTime values are stored as Julian day numbers. The
			// range comparisons on SamplesMinDateTime and SamplesMaxDateTime in the queries below
			// therefore compare numbers.
			SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder
			{
				DataSource = DatabaseFileName,
				UseUTF16Encoding = false,
				LegacyFormat = false,
				DateTimeFormat = SQLiteDateFormats.JulianDay
			};

			return builder.ToString();
		}

		public bool Exists()
        {
            return System.IO.File.Exists(DatabaseFileName);
        }

		public void CreateDatabase()
		{
			// Any existing file is removed first, so CreateFile always starts from an empty
			// database. No tables exist afterwards until CreateTables runs.
			System.IO.File.Delete(DatabaseFileName);

			SQLiteConnection.CreateFile(DatabaseFileName);
		}

		public void CreateTables()
		{
			// All creates share one connection but no transaction, so an exception partway leaves
			// the tables that were already created in the file.
			Factory.OpenConnection();

			try
			{
				FilesTable.Create();
				ScaleConfigsTable.Create();
				GroupsTable.Create();
				GroupFilesTable.Create();

				WeighingsTable.Create();
				SamplesTable.Create();
				ManualResultsTable.Create();
				SetupTable.Create();

				CurvesTable.Create();
				CurvePointsTable.Create();

				FlocksTable.Create();
				FlockFilesTable.Create();
				SelectedFlocksTable.Create();

				CategoriesTable.Create();
				FleshingScoresTable.Create();
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		/// <summary>
		/// Reports problems as false rather than throwing. That covers a connection that cannot
		/// open and a failing statement alike.
		/// </summary>
		public bool CheckIntegrity()
		{
			try
			{
				Factory.OpenConnection();
			}
			catch
			{
				return false;
			}

			try
			{
				using (DbCommand command = Factory.CreateCommand("PRAGMA integrity_check"))
				{
					string result = (string)command.ExecuteScalar();
					return (result == "ok");
				}
			}
			catch (DbException)
			{
				// SQLite reads the file only at the first statement, so a file that is not a
				// database at all, or whose schema is unreadable, fails here.
				return false;
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void Vacuum()
		{
			Factory.OpenConnection();
			try
			{
				using (var command = Factory.CreateCommand("VACUUM"))
				{
					command.ExecuteNonQuery();
				}
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void Copy(string destination)
		{
			Factory.OpenConnection();
			try
			{
				using (var command = Factory.CreateCommand())
				{
					// BEGIN IMMEDIATE takes SQLite's reserved lock, so no other connection can
					// write while the file's bytes are copied. Readers can still read.
					command.CommandText = "BEGIN IMMEDIATE";
					command.ExecuteNonQuery();

					try
					{
						// The third argument lets an existing destination file be overwritten.
						System.IO.File.Copy(DatabaseFileName, destination, true);
					}
					finally
					{
						// The rollback sits in a finally block, so the lock is released even when
						// the copy throws. Nothing was written inside the transaction, so rolling
						// back discards nothing.
						command.CommandText = "ROLLBACK";
						command.ExecuteNonQuery();
					}
				}
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void CheckSetup()
		{
			Factory.OpenConnection();
			try
			{
				SetupTable.Check();
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public bool Update(out DatabaseVersion databaseVersion)
		{
			Factory.OpenConnection();
			try
			{
				// LoadVersion reads the DatabaseVersion column, which databases older than 7.0.1
				// lack, so the Setup table is brought up first. It only adds missing columns, so a
				// newer database is not changed by it.
				SetupTable.Update();
				databaseVersion = SetupTable.LoadVersion();

				// When the stored version is newer than this software, the method returns false
				// before any other table is touched and before the version is rewritten.
				if (PreviousVersionChecker.IsDatabaseNewerThanSoftware(databaseVersion))
					return false;

				FilesTable.Update();
				WeighingsTable.Update();
				ScaleConfigsTable.Update();

				// Tables that older files lack entirely are created here instead of being altered.
				if (!SelectedFlocksTable.Exists())
					SelectedFlocksTable.Create();

				if (!CategoriesTable.Exists())
					CategoriesTable.Create();

				if (!FleshingScoresTable.Exists())
					FleshingScoresTable.Create();

				// The current version is written only after every upgrade step succeeded. An
				// exception above leaves the old version number in place.
				SetupTable.SaveVersion();
				return true;
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public List<Library.Device.Models.Weighing.WeighingSearchInfo> ReadWeighingSearchInfo()
		{
			// Each weighing is joined to its scale configuration and its file. Rows come back
			// ordered by first sample time, then by file name, then by scale name.
			string selectStr = "SELECT W.WeighingId AS WeighingId, W.SamplesMinDateTime AS SamplesMinDateTime, W.SamplesMaxDateTime AS SamplesMaxDateTime, W.Note AS Note, S.ScaleName AS ScaleName, F.Name AS FileName, F.WeightSortingMode AS SortingMode FROM Weighings W, ScaleConfigs S, Files F WHERE W.ScaleConfigId = S.ScaleConfigId AND W.FileId = F.FileId GROUP BY W.WeighingId, W.SamplesMinDateTime, W.SamplesMaxDateTime, F.Name, S.ScaleName, W.Note ORDER BY W.SamplesMinDateTime, F.Name, S.ScaleName";
			Factory.OpenConnection();
			try
			{
				using (DbCommand command = Factory.CreateCommand(selectStr))
				{
					using (DbDataReader dataReader = command.ExecuteReader())
					{
						var result = new List<Library.Device.Models.Weighing.WeighingSearchInfo>();
						while (dataReader.Read())
						{
							var info = new Library.Device.Models.Weighing.WeighingSearchInfo
							{
								id = (int)(long)dataReader["WeighingId"],
								minDateTime = (DateTime)dataReader["SamplesMinDateTime"],
								maxDateTime = (DateTime)dataReader["SamplesMaxDateTime"],
								scaleName = (string)dataReader["ScaleName"],
								fileName = (string)dataReader["FileName"],
								note = (string)dataReader["Note"],
								SortingMode = (global::Bat1.Config.SortingMode)dataReader["SortingMode"]
							};

							result.Add(info);
						}

						return result;
					}
				}
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public List<Library.Device.Models.Weighing.Weighing> ReadWeighingIdList()
		{
			List<long> idList;
			Factory.OpenConnection();
			try
			{
				// The ids are read and this connection is closed before the loop below. Each
				// LoadWeighing call opens and closes a connection of its own.
				idList = WeighingsTable.ReadIdList();
			}
			finally
			{
				Factory.CloseConnection();
			}

			var weighingList = new List<Library.Device.Models.Weighing.Weighing>();
			foreach (long id in idList)
				weighingList.Add(LoadWeighing(id));

			return weighingList;
		}

		public List<long> ReadWeighingIdList(FlockDefinition flockDefinition, DateTime fromDate, DateTime toDate)
		{
			var idList = new List<long>();
			// With no flock files the WHERE clause would end in an empty "()", so the method
			// returns an empty list without querying.
			if (flockDefinition.FlockFileList.Count == 0)
				return idList;

			string cmd = "SELECT W.WeighingId AS WeighingId FROM Weighings W, Files F WHERE (W.FileId = F.FileId) AND (";

			int i = 0;
			foreach (FlockFile flockFile in flockDefinition.FlockFileList)
			{
				if (i > 0)
					cmd += " OR ";

				string index = i.ToString();

				// Each flock file adds one OR term with numbered parameters. With two files the
				// terms use @FileName0, @FromDateTime0, @ToDateTime0 and then @FileName1 and so
				// on. A weighing matches when its sample time span overlaps the file's period.
				cmd += "(F.Name = @FileName" + index + " AND W.SamplesMaxDateTime >= @FromDateTime" + index + " AND W.SamplesMinDateTime <= @ToDateTime" + index + ")";

				++i;
			}
			cmd += ") ORDER BY W.SamplesMinDateTime, F.Name";

			Factory.OpenConnection();
			try
			{
				using (DbCommand command = Factory.CreateCommand(cmd))
				{
					command.Parameters.Clear();

					// The parameters are added in the same order and with the same index numbers
					// as the terms built above, so every placeholder gets its own value.
					i = 0;
					foreach (FlockFile flockFile in flockDefinition.FlockFileList)
					{
						string index = i.ToString();
						command.Parameters.Add(Factory.CreateParameter("@FileName" + index, flockFile.FileName));

						// The file's From is cut back to midnight of its day. For example, 10:30
						// becomes 00:00 of the same day. The caller's fromDate replaces it only
						// when it is later, and DateTime.MinValue means no extra bound.
						var from = new DateTime(flockFile.From.Year, flockFile.From.Month, flockFile.From.Day, 0, 0, 0);
						if (fromDate != DateTime.MinValue && fromDate > from)
							from = fromDate;

						command.Parameters.Add(Factory.CreateParameter("@FromDateTime" + index, from));

						// The file's To is pushed out to 23:59:59 of its day. The caller's toDate
						// narrows it only when it is earlier, and DateTime.MaxValue means no extra
						// bound.
						var to = new DateTime(flockFile.To.Year, flockFile.To.Month, flockFile.To.Day, 23, 59, 59);

						if (toDate != DateTime.MaxValue && toDate < to)
							to = toDate;

						command.Parameters.Add(Factory.CreateParameter("@ToDateTime" + index, to));

						++i;
					}

					using (DbDataReader dataReader = command.ExecuteReader())
					{
						while (dataReader.Read())
						{
							idList.Add((long)dataReader["WeighingId"]);
						}

						return idList;
					}
				}
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public List<long> ReadWeighingIdList(FlockDefinition flockDefinition)
		{
			// MinValue and MaxValue tell the overload above to use the flock files' own periods
			// unchanged.
			return ReadWeighingIdList(flockDefinition, DateTime.MinValue, DateTime.MaxValue);
		}
		
		public bool DeleteWeighings(List<long> weighingIdList)
        {
	        // All ids are deleted in one transaction. An id that cannot be found rolls back every
	        // deletion made so far and returns false.
	        Factory.BeginTransaction();
            try
            {
				foreach (long weighingId in weighingIdList)
				{
					long fileId;
					long scaleConfigId;

					// The file and scale config ids are read before the weighing row is deleted,
					// because the config id is needed afterwards.
					if (!WeighingsTable.ReadIds(weighingId, out fileId, out scaleConfigId))
					{
						Factory.RollbackTransaction();
						return false;
					}

					SamplesTable.Delete(weighingId);
					ManualResultsTable.Delete(weighingId);
					WeighingsTable.Delete(weighingId);
					// Categories and fleshing scores stored for a manual weighing are keyed by the
					// weighing id with ParentType.ManualWeighing.
					CategoriesTable.Delete(weighingId, ParentType.ManualWeighing);
		            FleshingScoresTable.Delete(weighingId, ParentType.ManualWeighing);

					// This runs after the weighing row is gone. When no remaining weighing uses
					// the scale config, the config and everything stored under it are removed as
					// well.
					if (!WeighingsTable.ScaleConfigExists(scaleConfigId))
						DeleteScaleConfigRaw(scaleConfigId);
				}

	            Factory.CommitTransaction();
	            return true;
            }
            catch (Exception)
            {
				Factory.RollbackTransaction();
	            throw;
            }
        }

		private void SaveSampleListRaw(long weighingId, SampleList sampleList)
		{
			// First rewinds the list, so every sample is written even when the list was read
			// before. Each sample becomes one row holding its weight, its flag index as a short,
			// and its time.
			sampleList.First();

			while (sampleList.Read())
				SamplesTable.Add(weighingId, sampleList.Sample.Weight, (short)sampleList.Sample.FlagItem.Index, sampleList.Sample.DateTime);
		}

		private void ChangeUnitsInConfigRaw(long weighingId, ScaleConfig scaleConfig, out WeightUnits oldUnits, out long scaleConfigId)
		{
			long fileId;
			// Throws when the weighing or its stored config is missing. The enclosing transaction
			// in UpdateWeighing then rolls back.
			if (!WeighingsTable.ReadIds(weighingId, out fileId, out scaleConfigId))
				throw new Exception("Cannot find weighing");

			ScaleConfig oldConfig = ScaleConfigsTable.Load(scaleConfigId);
			if (oldConfig == null)
				throw new Exception("Cannot find scale config");

			//SCALE CONFIG ///////////////////
			oldUnits = oldConfig.Units.Units;

			// When the units are unchanged the stored config is left as it is, and oldUnits tells
			// the caller that no conversion is needed.
			if (oldUnits == scaleConfig.Units.Units)
				return;

			// The stored config row is replaced with the new one. The file data of that config is
			// then converted from the old units.
			ScaleConfigsTable.Update(scaleConfigId, scaleConfig);

			// FILES ///////////////
			FilesTable.ChangeUnits(scaleConfigId, scaleConfig, oldUnits);
		}

		private void ChangeUnitsInSamplesRaw(long scaleConfigId, long excludeWeighingId, WeightUnits oldUnits, WeightUnits newUnits)
		{
			List<long> weighingIdList = WeighingsTable.ReadIdList(scaleConfigId);
			// The weighing being edited is left out, because its samples were just rewritten from
			// the caller's list, which is already in the new units.
			weighingIdList.Remove(excludeWeighingId);

			foreach (long weighingId in weighingIdList)
			{
				// Every other weighing that shares the config has its samples loaded without
				// category or score lists, converted, and then rewritten by delete and re-add.
				SampleList samples = SamplesTable.Load(weighingId, null, null);
				samples.Convert(oldUnits, newUnits);

				SamplesTable.Delete(weighingId);
				SaveSampleListRaw(weighingId, samples);
			}
		}
	
		public void UpdateWeighing(long weighingId, string fileName, string fileNote, string weighingNote, SampleList sampleList, ScaleConfig scaleConfig)
		{
			Factory.BeginTransaction();

			try
			{
				// A negative file id means the weighing does not exist. The transaction is rolled
				// back and the method returns with nothing changed.
				long fileId = WeighingsTable.ReadFileId(weighingId);
				if (fileId < 0)
				{
					Factory.RollbackTransaction();
					return;
				}

				// FILES ///////////////
				FilesTable.Update(fileId, fileName, fileNote);

				// WEIGHINGS /////////
				WeighingsTable.Update(weighingId, weighingNote, sampleList.MinDateTime, sampleList.MaxDateTime);

				// SAMPLES ///////////
				SamplesTable.Delete(weighingId);
				// The samples are replaced before the units are handled. ChangeUnitsInSamplesRaw
				// then skips this weighing, so these samples are never converted twice.
				SaveSampleListRaw(weighingId, sampleList);

				WeightUnits oldUnits;
				long scaleConfigId;
				ChangeUnitsInConfigRaw(weighingId, scaleConfig, out oldUnits, out scaleConfigId);

				// Only a real change of units converts the samples of the other weighings that
				// share this scale config.
				if (oldUnits != scaleConfig.Units.Units)
					ChangeUnitsInSamplesRaw(scaleConfigId, weighingId, oldUnits, scaleConfig.Units.Units);

				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}

		}

		public bool DeleteWeighing(long weighingId)
        {
			var ids = new List<long> { weighingId };
			return DeleteWeighings(ids);
        }

		private Library.Device.Models.Weighing.WeighingData LoadWeighingData(long weighingId)
		{
			Factory.OpenConnection();
			try
			{
				long fileId;
				long scaleConfigId;
				ResultType resultType;
				RecordSource recordSource;
				string weighingNote;

				// Returns null when the weighing id is not found.
				if (!WeighingsTable.ReadInfo(weighingId, out fileId, out scaleConfigId, out resultType, out recordSource, out weighingNote))
					return null;

				ScaleConfig scaleConfig = LoadScaleConfigRaw(scaleConfigId);
				// The file object is looked up by its stored name inside the scale config that was
				// just loaded.
				File file = scaleConfig.GetFile(FilesTable.LoadName(fileId));

				SampleList sampleList = null;
				// Manual weighings have no samples, so their sampleList stays null. Their results
				// come from LoadManualResults instead.
				if (resultType != ResultType.ManualWeighing)
				{
					ICollection<WeighingCategory> categories = scaleConfig.WeighingConfig.WeightSorting.Categories;
					ICollection<string>           scores     = scaleConfig.WeighingConfig.WeightSorting.FleshingScores;

					// When the config enables per-file parameters, the sample flags are named from
					// the file's categories and fleshing scores instead of the scale-level ones.
					if (scaleConfig.EnableFileParameters)
					{
						categories = file.FileConfig.WeighingConfig.WeightSorting.Categories;
						scores     = file.FileConfig.WeighingConfig.WeightSorting.FleshingScores;
					}

					sampleList = SamplesTable.Load(weighingId, categories, scores);
				}

				return new Library.Device.Models.Weighing.WeighingData(weighingId, resultType, recordSource, file, sampleList, scaleConfig, weighingNote);
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public Library.Device.Models.Weighing.Weighing LoadWeighing(long weighingId)
		{
			Library.Device.Models.Weighing.WeighingData data = LoadWeighingData(weighingId);
			if (data == null)
				return null;

			// For a manual weighing, the results are rebuilt from the stored ManualResults rows
			// and the fleshing score statistics are computed. Other weighings are built from their
			// data alone.
			if (data.ResultType == ResultType.ManualWeighing)
			{
				var results = new WeighingResults(LoadManualResults(weighingId));
				results.ComputeFleshingScoreStatistics();
				return new Library.Device.Models.Weighing.Weighing(data, results);
			}

			return new Library.Device.Models.Weighing.Weighing(data);
		}

		public List<string> LoadFileNameList()
		{
			Factory.OpenConnection();
			try
			{
				return FilesTable.LoadNameList();
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public List<string> LoadUsedFileNameList()
		{
			// all file names which are used in any weighing
			const string cmdStr = "SELECT Name FROM Files WHERE EXISTS(SELECT 1 FROM Weighings WHERE Files.FileId=Weighings.FileId) GROUP BY Name";

			Factory.OpenConnection();
			try
			{
				using (DbCommand command = Factory.CreateCommand(cmdStr))
				{
					using (DbDataReader dataReader = command.ExecuteReader())
					{
						var result = new List<string>();
						while (dataReader.Read())
						{
							result.Add((string)dataReader["Name"]);
						}
						// The names are sorted in memory with the default string comparer, because
						// the query sets no order.
						result.Sort();
						return result;
					}
				}
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public List<string> LoadScaleNameList()
		{
			Factory.OpenConnection();
			try
			{
				return ScaleConfigsTable.LoadScaleNameList();
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void SaveWeighing(string scaleName, NameNote file, RecordSource recordSource, DateTime startDateTime, string note, WeightUnits units, List<StatisticResult> resultList)
		{
			if (file == null)
				throw new ArgumentNullException("file");

			if (resultList == null)
				throw new ArgumentNullException("resultList");

			// The manual weighing is stored as a new scale config with one file and one weighing,
			// all inside one transaction.
			Factory.BeginTransaction();
			try
			{
				var config = new ScaleConfig(units);
				{
					// The config is built only to hold the scale name, the units and a sorting
					// mode. Its versions are set to 0.0.0.
					config.Version.Firmware = new Version(0, 0, 0);
					config.Version.Hardware = new Version(0, 0, 0);
					config.ScaleName = @scaleName;
					config.WeighingConfig = new WeighingConfig();
					config.PasswordConfig = new PasswordConfig { Password = new byte[4] };
				}

				// ExtremesLow results are left out here and again in the loop below, so they
				// affect neither the sorting mode nor the stored rows.
				IEnumerable<Bat1.Models.Statistics.FilterFlag> flags = resultList
					.Select(s => s.Flag.Index)
					.Where(w => w != Bat1.Models.Statistics.FilterFlag.ExtremesLow);
				if (flags != null)
					config.WeighingConfig.WeightSorting.Mode = GetModeFromFlags(flags);

				long scaleConfigId = ScaleConfigsTable.Add(config);

				long fileId = FilesTable.Add(new File(file.Name, file.Note, new FileConfig(config)), scaleConfigId);

				// A manual weighing has one time only, so the stored sample span is set to run
				// from that time to one hour later.
				long weighingId = WeighingsTable.Add(fileId, scaleConfigId, ResultType.ManualWeighing, recordSource, note, startDateTime, startDateTime.AddHours(1));

				var categories = new List<WeighingCategory>();
				var scores = new List<string>();

				foreach (StatisticResult result in resultList)
				{
					if (result.Flag == new FlagItem(Bat1.Models.Statistics.FilterFlag.ExtremesLow))
						continue;

					// Category and fleshing score names are collected in the order the results
					// arrive. LoadManualResults later maps them back by position through the flag
					// index.
					if (result.Flag.IsCategoryFlag)
						categories.Add(new WeighingCategory { Name = result.Flag.Name });
					else if (result.Flag.IsFleshingScoreFlag)
						scores.Add(result.Flag.Name);

					ManualResultsTable.Add(weighingId, startDateTime, result.Flag, result.Count, result.Average, result.Sigma, result.Cv, (int)result.Uniformity);
				}

				CategoriesTable.Add(categories, weighingId, ParentType.ManualWeighing);
				FleshingScoresTable.Add(scores, weighingId, ParentType.ManualWeighing);

				Factory.CommitTransaction();
			}
			catch
			{
				Factory.RollbackTransaction();
				throw;
			}
		}

		private static global::Bat1.Config.SortingMode GetModeFromFlags(IEnumerable<Bat1.Models.Statistics.FilterFlag> flags)
		{
			// An empty sequence gives Disabled.
			if (flags == null || !flags.Any())
				return global::Bat1.Config.SortingMode.Disabled;

			// Only the first flag picks the mode. For example, a first flag of Class3 gives
			// Classes and Category2 gives Categories. A first flag of None, OverweightHigh or
			// UnderweightLow gives Disabled.
			Bat1.Models.Statistics.FilterFlag flag = flags.FirstOrDefault();
			switch (flag)
			{
				case Bat1.Models.Statistics.FilterFlag.None:
				case Bat1.Models.Statistics.FilterFlag.OverweightHigh:
				case Bat1.Models.Statistics.FilterFlag.UnderweightLow:
					return global::Bat1.Config.SortingMode.Disabled;
			}
			// These range checks rely on the enum values Class0 to Class15 and Category1 to
			// Category15 each lying in one continuous block.
			if (flag >= Bat1.Models.Statistics.FilterFlag.Class0 && flag <= Bat1.Models.Statistics.FilterFlag.Class15)
				return global::Bat1.Config.SortingMode.Classes;

			if (flag >= Bat1.Models.Statistics.FilterFlag.Category1 && flag <= Bat1.Models.Statistics.FilterFlag.Category15)
				return global::Bat1.Config.SortingMode.Categories;

			// When the first flag fits none of the cases above, the presence of a Weight flag
			// anywhere decides between Both and ClassesUniformity.
			return flags.Contains(Bat1.Models.Statistics.FilterFlag.Weight) ? global::Bat1.Config.SortingMode.Both : global::Bat1.Config.SortingMode.ClassesUniformity;
		}

		public void SaveWeighingList(List<Library.Device.Models.Weighing.Weighing> weighingList)
		{
			// An empty list returns before any transaction begins.
			if (weighingList.Count == 0)
				return;

			Factory.BeginTransaction();
			try
			{
				// The first weighing's scale config is saved once, and every weighing in the list
				// is stored under it.
				long scaleConfigId = SaveScaleConfigRaw(weighingList[0].WeighingData.ScaleConfig);

				foreach (Library.Device.Models.Weighing.Weighing weighing in weighingList)
				{
					Library.Device.Models.Weighing.WeighingData data = weighing.WeighingData;
					long fileId = FilesTable.LoadId(scaleConfigId, data.File.Name);
					// A weighing whose file name is not in that config is skipped without an
					// error.
					if (fileId < 0)
						continue;

					long weighingId = WeighingsTable.Add(fileId, scaleConfigId, data.ResultType, data.RecordSource, data.Note, data.SampleList.MinDateTime, data.SampleList.MaxDateTime);

					SaveSampleListRaw(weighingId, data.SampleList);
				}

				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

        public void SaveWeighing(Library.Device.Models.Weighing.Weighing weighing)
        {
			// Manual weighings are passed to the other overload, which builds its own minimal
			// config from the results.
			if (weighing.WeighingData.ResultType == ResultType.ManualWeighing)
			{
				SaveWeighing( weighing.WeighingData.ScaleConfig.ScaleName,
								new NameNote(weighing.WeighingData.File.Name, weighing.WeighingData.File.Note),
								weighing.WeighingData.RecordSource,
								weighing.GetMinDateTime(),
								weighing.WeighingData.Note,
								weighing.WeighingData.ScaleConfig.Units.Units,
								weighing.WeighingResults.StatisticResultList);
				return;
			}

            Factory.BeginTransaction();
            try
            {
                // The weighing's scale config is stored through SaveScaleConfigRaw along with its
                // files and groups. The weighing is then attached to the file there that has the
                // same name.
                long scaleConfigId = SaveScaleConfigRaw(weighing.WeighingData.ScaleConfig);

                long fileId = FilesTable.LoadId(scaleConfigId, weighing.WeighingData.File.Name);
                // A missing file throws, so the whole save, including the config just added, is
                // rolled back.
                if (fileId < 0)
                    throw new Exception("Cannot find file ID " + fileId);

                long weighingId = WeighingsTable.Add(fileId, scaleConfigId, weighing.WeighingData.ResultType, weighing.WeighingData.RecordSource , weighing.WeighingData.Note, weighing.WeighingData.SampleList.MinDateTime, weighing.WeighingData.SampleList.MaxDateTime);

                SaveSampleListRaw(weighingId, weighing.WeighingData.SampleList);

                Factory.CommitTransaction();
            }
            catch (Exception e)
            {
                Factory.RollbackTransaction();
                throw e;
            }
        }

        
		private List<StatisticResult> LoadManualResults(long weighingId)
		{
			Factory.OpenConnection();
			try
			{
				List<StatisticResult> stats =  ManualResultsTable.Load(weighingId);

				ICollection<WeighingCategory> categories = null;
				ICollection<string> scores = null;

				// Category and fleshing score names are loaded only when at least one result uses
				// such a flag. Otherwise the rows are returned as stored.
				if (stats.FirstOrDefault(f => f.Flag.IsCategoryFlag) != null)
					categories = LoadCategories(weighingId, ParentType.ManualWeighing);

				if (stats.FirstOrDefault(f => f.Flag.IsFleshingScoreFlag) != null)
					scores = FleshingScoresTable.Load(weighingId, ParentType.ManualWeighing);

				if (categories == null && scores == null)
					return stats;

				SetFlagsToData(ref stats, categories, scores);
				return stats;
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		private static void SetFlagsToData(ref List<StatisticResult> stats, ICollection<WeighingCategory> categories, ICollection<string> fleshingScores)
		{
			foreach (StatisticResult stat in stats)
			{
				// categories is never null here, because LoadManualResults loads it whenever any
				// result has a category flag. The same holds for fleshingScores below.
				if (stat.Flag.IsCategoryFlag)
				{
					// Category flags are numbered from 128, so the index minus 128 is the position
					// in the category list. For example, index 130 takes the third category's
					// name. Positions outside the list leave the name unchanged.
					int index = (int)stat.Flag.Index - 128;
					if (index >= 0 && index < categories.Count)
						stat.Flag.Name = categories.ElementAt(index).Name;
				}
				else if (stat.Flag.IsFleshingScoreFlag)
				{
					// Fleshing score flags are numbered from 64 in the same way, so index 65 takes
					// the second score name.
					int index = (int)stat.Flag.Index - 64;
					if (index >= 0 && index < fleshingScores.Count)
						stat.Flag.Name = fleshingScores.ElementAt(index);
				}
			}
		}

	    public List<NameNote> LoadFileNameNoteList()
	    {
		    Factory.OpenConnection();
		    try
		    {
			    return FilesTable.LoadNameNoteList();
		    }
		    finally
		    {
			    Factory.CloseConnection();
		    }
	    }

        public bool WeighingExists(string fileName, DateTime weighingStarted, out long weighingId)
        {
            Factory.OpenConnection();
            try
            {
	            // A weighing counts as present when a weighing of a file with that name starts at
	            // exactly this time, compared as the stored Julian day value.
	            string cmdText = "SELECT W.WeighingId AS WeighingId, F.FileId AS FileId FROM Weighings W, Files F WHERE W.SamplesMinDateTime = @SamplesMinDateTime AND W.FileId = F.FileId AND F.Name = @Name";
	            using (DbCommand command = Factory.CreateCommand(cmdText))
	            {
					command.Parameters.Clear();
					command.Parameters.Add(Factory.CreateParameter("@SamplesMinDateTime", weighingStarted));
					command.Parameters.Add(Factory.CreateParameter("@Name", fileName));
					using (DbDataReader dataReader = command.ExecuteReader())
					{
						// Only the first matching row is used. When nothing matches, the out id is
						// 0.
						if (dataReader.Read())
						{
							weighingId = (long)dataReader["WeighingId"];
							return true;
						}

						weighingId = 0;
						return false;
					}
		            
	            }
            }
            finally
            {
                Factory.CloseConnection();
            }
        }

		public Library.Device.Models.Setup LoadSetup()
		{
			Factory.OpenConnection();
			
			try
			{
				return SetupTable.Load();
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void SaveSetup(Library.Device.Models.Setup setup)
		{
			Factory.OpenConnection();
			try
			{
				SetupTable.Save(setup);
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		private long SaveScaleConfigRaw(ScaleConfig scaleConfig, string name)
		{
			// The config row is added first, so its id can serve as parent for everything below.
			// FilesTable.Add returns the new file ids in the order of scaleConfig.FileList.
			long scaleConfigId = ScaleConfigsTable.Add(scaleConfig, name);

			List<long> fileIdList = FilesTable.Add(scaleConfig.FileList, scaleConfigId);

			CategoriesTable.Add(scaleConfig.WeighingConfig.WeightSorting.Categories, scaleConfigId , ParentType.ScaleConfig);
			FleshingScoresTable.Add(scaleConfig.WeighingConfig.WeightSorting.FleshingScores, scaleConfigId , ParentType.ScaleConfig);
			// Per-file categories and scores are paired with file ids by position. This relies on
			// fileIdList following the order of FileList.
			for (int i = 0; i < fileIdList.Count; ++i)
			{
				long fileId = fileIdList[i];
				WeightSortingConfig weightSorting = scaleConfig.FileList.List[i].FileConfig.WeighingConfig.WeightSorting;
				CategoriesTable.Add(weightSorting.Categories, fileId, ParentType.File);
				FleshingScoresTable.Add(weightSorting.FleshingScores, fileId, ParentType.File);
			}

			foreach (FileGroup fileGroup in scaleConfig.FileGroupList.List)
			{
				long groupId = GroupsTable.Add(fileGroup.Name, fileGroup.Note, scaleConfigId);

				var groupFileList = new List<long>();

				// Group entries are file positions and are turned into the new file ids here. For
				// example, indexes {0, 2} with file ids [11, 12, 13] store files 11 and 13.
				foreach (int index in fileGroup.FileIndexList)
					groupFileList.Add(fileIdList[index]);

				GroupFilesTable.Add(groupId, groupFileList);
			}

			return scaleConfigId;
		}

		public long SaveScaleConfig(ScaleConfig scaleConfig, string name)
		{
			Factory.BeginTransaction();
			try
			{
				// Wraps the Raw save in its own transaction, so a failure leaves no partial
				// config, files or groups behind.
				long scaleConfigId = SaveScaleConfigRaw(scaleConfig, name);

				Factory.CommitTransaction();

				return scaleConfigId;
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

		private long SaveScaleConfigRaw(ScaleConfig scaleConfig)
        {
		    return SaveScaleConfigRaw(scaleConfig, null);
        }

        public long SaveScaleConfig(ScaleConfig scaleConfig)
        {
	        return SaveScaleConfig(scaleConfig, null);
        }

		public bool ScaleConfigExists(string name)
		{
			Factory.OpenConnection();
			try
			{
				return ScaleConfigsTable.Exists(name);
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		private void DeleteScaleConfigRaw(long scaleConfigId)
        {
			// Rows are removed children first: group-file links, then groups, then each file's
			// categories and scores, then the files, then the config row with its config-level
			// categories and scores.
			List<long> groupIds = GroupsTable.LoadIds(scaleConfigId);
			foreach (long groupId in groupIds)
				GroupFilesTable.Delete(groupId);

			GroupsTable.Delete(scaleConfigId);

			List<long> fileIds;
	        // Only the out list of file ids is used here. The returned file list is ignored.
	        FilesTable.LoadFileList(scaleConfigId, out fileIds);

			foreach (long fileId in fileIds)
			{
				CategoriesTable.Delete(fileId, ParentType.File);
	            FleshingScoresTable.Delete(fileId, ParentType.File);
			}
			
			FilesTable.Delete(scaleConfigId);

	        ScaleConfigsTable.Delete(scaleConfigId);

			CategoriesTable.Delete(scaleConfigId, ParentType.ScaleConfig);
	        FleshingScoresTable.Delete(scaleConfigId, ParentType.ScaleConfig);
        }

		private void DeleteScaleConfig(long scaleConfigId)
        {
			Factory.BeginTransaction();
            try
            {
				DeleteScaleConfigRaw(scaleConfigId);
				Factory.CommitTransaction();
            }
            catch (Exception)
            {
				Factory.RollbackTransaction();
	            throw;
            }
        }

		public void DeleteScaleConfig(string name)
        {
	        long id = GetScaleConfigId(name);
	        // Deletes only a positive id, so the -1 that GetScaleConfigId returns on any error
	        // deletes nothing.
	        if (id > 0)
		        DeleteScaleConfig(id);
        }

		private long GetScaleConfigId(string name)
		{
			Factory.OpenConnection();
			try
			{
				return ScaleConfigsTable.GetId(name);
			}
			catch
			{
				// Any failure of the lookup is reported as -1 instead of an exception.
				return -1;
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

        public List<string> LoadPredefinedScaleConfigNameList()
        {
            Factory.OpenConnection();
            try
            {
                return ScaleConfigsTable.LoadNameList();
            }
            finally
            {
                Factory.CloseConnection();
            }
        }

        private ScaleConfig LoadScaleConfigRaw(long scaleConfigId)
        {
			ScaleConfig result = ScaleConfigsTable.Load(scaleConfigId);

			List<long> fileIdList;
	        // This mirrors SaveScaleConfigRaw. Files come back together with their ids in matching
	        // order, so the categories and scores below are attached by position.
	        result.FileList = FilesTable.LoadFileList(scaleConfigId, out fileIdList);

			result.WeighingConfig.WeightSorting.Categories = LoadCategories(scaleConfigId, ParentType.ScaleConfig);
	        result.WeighingConfig.WeightSorting.FleshingScores = LoadFleshingScores(scaleConfigId, ParentType.ScaleConfig);

			for (int i = 0; i < fileIdList.Count; ++i)
			{
				result.FileList.List[i].FileConfig.WeighingConfig.WeightSorting.Categories = LoadCategories(fileIdList[i], ParentType.File);
				result.FileList.List[i].FileConfig.WeighingConfig.WeightSorting.FleshingScores = LoadFleshingScores(fileIdList[i], ParentType.File);
			}

			List<long> groupIdList;
	        result.FileGroupList = GroupsTable.Load(scaleConfigId, out groupIdList);

			int j = 0;
			foreach (long groupId in groupIdList)
			{
				// Each group's stored file ids are turned back into positions by way of
				// fileIdList. The groups are matched with groupIdList by their order.
				result.FileGroupList.List[j].FileIndexList.AddRange(GroupFilesTable.LoadFileIndexes(groupId, fileIdList));
				++j;
			}

			return result;
        }

		private ICollection<WeighingCategory> LoadCategories(long id, ParentType type)
		{
			var defaultWsc = new WeightSortingConfig();
			ICollection<WeighingCategory> categories = CategoriesTable.Load(id, type);
			// A missing or empty stored list falls back to the default categories of a new
			// WeightSortingConfig. Fleshing scores have no such fallback.
			return (categories == null || categories.Count <= 0) ? defaultWsc.Categories : categories;
		}

		private ICollection<string> LoadFleshingScores(long id, ParentType type)
		{
			return FleshingScoresTable.Load(id, type);
		}

		public ScaleConfig LoadScaleConfig(long scaleConfigId)
		{
			Factory.OpenConnection();
			try
			{
				return LoadScaleConfigRaw(scaleConfigId);
			}
			finally
			{
				Factory.CloseConnection();
			}	
		}

		public long GetPredefinedScaleConfigId(string configName)
		{
			Factory.OpenConnection();
			try
			{
				return ScaleConfigsTable.GetId(configName);
			}
			finally
			{
				Factory.CloseConnection();
			}
		}
	   
		public CurveList LoadCurveList()
		{
			Factory.OpenConnection();
			try
			{
				var result = CurvesTable.LoadList();
				// The curves are loaded first, and then their points are filled into that same
				// list.
				CurvePointsTable.LoadList(ref result);
				return result;
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void SaveCurve(ref Curve curve)
		{
			Factory.BeginTransaction();
			try
			{
				// The id from the insert is set on the curve before its points are added, so the
				// points are stored under that id.
				curve.Id = CurvesTable.Add(curve);
				CurvePointsTable.Add(curve);

				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

		public void UpdateCurve(Curve curve)
		{
			Factory.BeginTransaction();
			try
			{
				CurvesTable.Update(curve);
				// All points are replaced, by deleting every stored point of the curve and adding
				// the curve's current points.
				CurvePointsTable.Delete(curve.Id);
				CurvePointsTable.Add(curve);

				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

		public void DeleteCurve(long curveId)
		{
			Factory.BeginTransaction();
			try
			{
				// Flocks that use the curve are handled first, and then the curve row and its
				// points are removed, all in one transaction.
				FlocksTable.DeleteCurve(curveId);
				CurvesTable.Delete(curveId);
				CurvePointsTable.Delete(curveId);

				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

		public List<Library.Device.Models.Weighing.WeighingSearchInfo> ReadLastWeighings()
		{
			Factory.OpenConnection();
			try
			{
				List<string> fileNames = new List<string>();

				// First collects each distinct file name that has at least one weighing.
				using (DbCommand command = Factory.CreateCommand("SELECT F.Name AS Name FROM Files F INNER JOIN Weighings W ON W.FileId = F.FileId GROUP BY F.Name"))
				{
					using (DbDataReader dataReader = command.ExecuteReader())
					{						
						while (dataReader.Read())
						{
							fileNames.Add((string)dataReader["Name"]);
						}
					}
				}

				var result = new List<Library.Device.Models.Weighing.WeighingSearchInfo>();

				foreach (string fileName in fileNames)
				{
					// For each name, the weighing with the latest first sample time is read. LIMIT
					// 1 gives at most one id per name, and the returned items carry only that id.
					using (DbCommand command = Factory.CreateCommand("SELECT W.WeighingId AS WeighingId FROM Weighings W INNER JOIN Files F ON W.FileId = F.FileId WHERE F.Name = @Name ORDER BY W.SamplesMinDateTime DESC LIMIT 1"))
					{
						command.Parameters.Clear();
						command.Parameters.Add(Factory.CreateParameter("@Name", fileName));

						using (DbDataReader dataReader = command.ExecuteReader())
						{
							while (dataReader.Read())
							{
								var info = new Library.Device.Models.Weighing.WeighingSearchInfo
								{
									id = (long)dataReader["WeighingId"]
								};

								result.Add(info);
							}
						}
					}
				}

				return result;
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void DeleteFlock(long flockId)
		{
			Factory.BeginTransaction();
			try
			{
				// The flock, its file periods and its selection entry are removed together, or not
				// at all.
				FlocksTable.Delete(flockId);
				FlockFilesTable.Delete(flockId);
				SelectedFlocksTable.Delete(flockId);

				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

		/// <summary>
		/// On entry the curve may hold only an id. It is replaced by the fully loaded curve with
		/// its points, which is why it is passed by ref. A null curve means none is assigned and
		/// stays null.
		/// </summary>
		private void LoadCurve(ref Curve curve)
		{
			if (curve == null)
				return;

			curve = CurvesTable.Load(curve.Id);
			CurvePointsTable.Load(ref curve);
		}

		public FlockDefinitionList LoadFlockList()
		{
			Factory.OpenConnection();
			try
			{
				FlockDefinitionList result = FlocksTable.LoadList();
				// The file periods are filled into the loaded flock list, and then each flock's
				// default and female curves are loaded.
				FlockFilesTable.LoadList(ref result);

				foreach (FlockDefinition flockDefinition in result.List)
				{
					LoadCurve(ref flockDefinition.CurveDefault);
					LoadCurve(ref flockDefinition.CurveFemales);
				}

				return result;
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void SaveFlock(ref FlockDefinition flockDefinition)
		{
			Factory.BeginTransaction();
			try
			{
				// The new id is set on the flock before its files are added, so the file rows are
				// stored under it.
				flockDefinition.Id = FlocksTable.Add(flockDefinition);
				FlockFilesTable.Add(flockDefinition);
				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

		public void UpdateFlock(FlockDefinition flockDefinition)
		{
			Factory.BeginTransaction();
			try
			{
				FlocksTable.Update(flockDefinition);

				// The flock's file periods are replaced as a whole, by deleting them and adding
				// them again.
				FlockFilesTable.Delete(flockDefinition.Id);
				FlockFilesTable.Add(flockDefinition);

				Factory.CommitTransaction();
			}
			catch (Exception e)
			{
				Factory.RollbackTransaction();
				throw e;
			}
		}

		public int FlocksWithCurve(long curveId)
		{
			Factory.OpenConnection();
			try
			{
				return FlocksTable.FlocksWithCurve(curveId);
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		/// <summary>
		/// Opens no connection, so callers must hold one open. Each flock is loaded with its files
		/// and both curves, in the order of idList.
		/// </summary>
		private FlockDefinitionList LoadFlockDefinitionList(List<long> idList)
		{
			var flockDefinitionList = new FlockDefinitionList();
			foreach (long flockId in idList)
			{
				FlockDefinition item = FlocksTable.Load(flockId);
				FlockFilesTable.Load(ref item);

				LoadCurve(ref item.CurveDefault);
				LoadCurve(ref item.CurveFemales);

				flockDefinitionList.Add(item);
			}

			return flockDefinitionList;
		}
		
		public FlockDefinitionList LoadCurrentFlockList()
		{
			Factory.OpenConnection();
			try
			{
				// The ids of the current flocks come from the flock files table and are then
				// loaded in full.
				return LoadFlockDefinitionList(FlockFilesTable.LoadCurrentFlockIds());
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public int FlockCount()
		{
			Factory.OpenConnection();
			try
			{
				return FlocksTable.RowCount();
			}
			finally
			{
				Factory.CloseConnection();
			}
		}

		public void SaveSelectedFlocks(FlockDefinitionList flockDefinitionList)
		{
			Factory.OpenConnection();
			try
			{
				// Runs on a plain connection without a transaction.
				SelectedFlocksTable.Save(flockDefinitionList);
			}
			finally
			{
				Factory.CloseConnection();
			}		
		}

		public FlockDefinitionList LoadSelectedFlocks()
		{
			Factory.OpenConnection();
			try
			{
				// The join drops selected ids whose flock row no longer exists, so only loadable
				// flocks are returned.
				string cmd = "SELECT SelectedFlocks.FlockId FROM SelectedFlocks JOIN Flocks ON SelectedFlocks.FlockId = Flocks.FlockId";

				var idList = new List<long>();
				using (DbCommand command = Factory.CreateCommand(cmd))
				{
					using (DbDataReader dataReader = command.ExecuteReader())
					{
						while (dataReader.Read())
						{
							idList.Add((long)dataReader["FlockId"]);
						}
					}
				}

				return LoadFlockDefinitionList(idList);
			}
			finally
			{
				Factory.CloseConnection();
			}
		}
	}
}

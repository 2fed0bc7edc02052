/*
 * Keeps the app's SQLite data in data.db under the internal files path and maps its Ilce and Vakit
 * tables to IlceBilgi and VakitBilgi; the file is copied once from the bundled raw resource.
 * Initialize closes any open connection, ensures the file exists and opens, then applies schema
 * steps recorded in the Version table. Queries go through the static Database property, which
 * opens one shared read-write connection on first use, and through ExecuteQuery, which turns
 * cursor rows into dictionaries of RawValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Widget;
using PrayerTime.ObjectRepository;
using SharedResources.HelperTools;

namespace PrayerTime.HelperTools
{
	public class DatabaseHelper
	{
		/// <summary>
		/// Shared connection; it is null until opened and again after FlushDatabase, so the next
		/// access reopens the file.
		/// </summary>
		static SQLiteDatabase _database;

		public static Context DefaultContext => MainApp.Instance;

		public static bool Initialize()
		{
			FlushDatabase();
			bool ret = WriteDatabaseFile();
			
			if (!ret)
			{
				ScreenHelper.ToastShow("Database oluşturulamadı!", ToastLength.Long);
			}

			// Runs the schema update only when the database opened; otherwise the result stays false.
			ret = ret && UpdateDatabaseFile();
			
			if (!ret)
			{
				ScreenHelper.ToastShow("Database güncellenemedi!", ToastLength.Long);
			}

			return ret;
		}

		static string DatabaseFile => Path.Combine(ResourceHelper.InternalFilesPath, "data.db");
		/// <summary>
		/// Errors from closing are ignored; the field is still cleared.
		/// </summary>
		static void FlushDatabase()
		{
			if (_database != null)
			{
				try
				{
					_database.Close();
					_database.Dispose();
				}
				catch { }

				_database = null;
			}
		}
		static SQLiteDatabase Database
		{
			get
			{
				// If opening throws, null is returned and the next access tries again.
				if (_database == null)
				{
					try
					{
						_database = SQLiteDatabase.OpenDatabase(DatabaseFile, null, DatabaseOpenFlags.OpenReadwrite);
					}
					catch { }
				}

				return _database;
			}
		}
		static bool WriteDatabaseFile()
		{
			bool ret = false;

			Stream assetStream = null;
			Stream databaseStream = null;
			try
			{
				// An existing file is never overwritten, so rows saved in it are kept; the raw
				// resource is used only for a first copy.
				if (!File.Exists(DatabaseFile))
				{
					assetStream = DefaultContext.Resources.OpenRawResource(Resource.Raw.data);
					databaseStream = new FileStream(DatabaseFile, FileMode.Create);
					assetStream.CopyTo(databaseStream);
					databaseStream.Close();
				}
			}
			catch (Exception)
			{
				// Copy errors are swallowed; success is judged only by whether the database opens
				// below. A partly written copy is removed so the next run copies it again.
				if (databaseStream != null)
				{
					databaseStream.Dispose();
					File.Delete(DatabaseFile);
				}
			}
			finally
			{
				if (assetStream != null)
					assetStream.Dispose();

				if (databaseStream != null)
					databaseStream.Dispose();
			}

			// Success means the file opens, whether it was copied now or already there.
			ret = (Database != null);
			return ret;
		}
		/// <summary>
		/// Returns one dictionary per row, keyed by column name, or an empty array when there are
		/// no rows. Only integer, float and string cells are stored; null and blob cells are left
		/// out, so indexing such a column throws KeyNotFoundException.
		/// </summary>
		static Dictionary<string, RawValue>[] ExecuteQuery(string sql)
		{
			List<Dictionary<string, RawValue>> ret = new List<Dictionary<string, RawValue>>();

			var cursor = Database.RawQuery(sql, null);
			if (cursor.Count > 0)
			{
				cursor.MoveToFirst();
				do
				{
					var colNames = cursor.GetColumnNames();

					Dictionary<string, RawValue> row = new Dictionary<string, RawValue>();
					for (int i = 0; i < colNames.Length; i++)
					{
						var columnName = colNames[i];
						switch (cursor.GetType(i))
						{
							case FieldType.Integer:
								row[columnName] = (RawValue)cursor.GetInt(i);
								break;
							case FieldType.Float:
								row[columnName] = (RawValue)cursor.GetFloat(i);
								break;
							case FieldType.String:
								row[columnName] = (RawValue)cursor.GetString(i);
								break;
						}
					}
					ret.Add(row);
				}
				while (cursor.MoveToNext());
			}
			cursor.Close();
			cursor.Dispose();

			return ret.ToArray();
		}

		private static bool UpdateDatabaseFile()
		{
			// Passing -1 reads the stored schema code, creating it as 0 on a fresh database.
			int code = UpdateVersion(-1);
			if (code < 1)
			{
				var sql = "PRAGMA table_info(Ilce)";
				var rows = ExecuteQuery(sql);
				var columnNames = rows.Select(item => (string)item["name"]).ToArray();
				// The column check lets this step run again harmlessly if the version write after
				// it did not happen.
				if (!columnNames.Contains("IsAuto"))
				{
					sql = "ALTER TABLE Ilce ADD IsAuto INT NOT NULL DEFAULT 0";   //auto location flag
					Database.ExecSQL(sql);
				}

				// Records that step 1 is applied, so later starts skip it.
				code = UpdateVersion(1);
			}

			return true;
		}
		/// <summary>
		/// -1 reads Code from the Version table, inserting 0 when the table has no row. Any other
		/// value is written to Code in every row, since the update has no where clause, and is
		/// returned unchanged.
		/// </summary>
		private static int UpdateVersion(int versionCode)
		{
			if (versionCode == -1)
			{
				string sql = "SELECT Code FROM Version";
				var row = ExecuteQuery(sql).FirstOrDefault();

				if (row == null)
				{
					var values = new ContentValues();
					values.Put("Code", versionCode = 0);
					Database.Insert("Version", null, values);
				}
				else
				{
					versionCode = (int)row["Code"];
				}
			}
			else
			{
				var values = new ContentValues();
				values.Put("Code", versionCode);
				Database.Update("Version", values, string.Empty, new string[] { });
			}

			return versionCode;
		}


		public static IlceBilgi[] GetIlceArray(bool includeAuto)
		{
			List<IlceBilgi> ret = new List<IlceBilgi>();

			// 1=1 lets the optional condition be appended with AND.
			var sql = "SELECT * FROM Ilce WHERE 1=1";
			if(!includeAuto)
			{
				// Excludes codes of 0 or below, such as the automatic code -2.
				sql += " AND IlceKodu > 0";
			}
			var rows = ExecuteQuery(sql);
			foreach (var row in rows)
			{
				IlceBilgi item = new IlceBilgi();
				item.IlceKodu = (int)row["IlceKodu"];
				item.IlceAdi = (string)row["IlceAdi"];
				item.KibleAcisi = (int)row["KibleAcisi"];
				item.KabeyeUzaklik = (int)row["KabeyeUzaklik"];
				item.Latitude = (int)row["Latitude"];
				item.Longitude = (int)row["Longitude"];
				ret.Add(item);
			}

			return ret.ToArray();
		}
		public static IlceBilgi GetIlceBilgi(int ilceKodu)
		{
			IlceBilgi ret = new IlceBilgi();

			// The automatic entry is built here with the name Otomatik and no query, so it has no
			// angle, distance or coordinates.
			if(ilceKodu == IlceBilgi.OtomatikIlceKodu)
			{
				ret.IlceKodu = ilceKodu;
				ret.IlceAdi = "Otomatik";
				return ret;
			}

			string sql = $@"SELECT * FROM Ilce 
                        WHERE IlceKodu = {ilceKodu}";
			var row = ExecuteQuery(sql).FirstOrDefault();
			// When no row matches, the result keeps IlceKodu 0, which SaveIlceBilgi treats as not
			// found.
			if (row != null)
			{
				ret.IlceKodu = (int)row["IlceKodu"];
				ret.IlceAdi = (string)row["IlceAdi"];
				ret.KibleAcisi = (int)row["KibleAcisi"];
				ret.KabeyeUzaklik = (int)row["KabeyeUzaklik"];
				ret.Latitude = (int)row["Latitude"];
				ret.Longitude = (int)row["Longitude"];
			}

			return ret;
		}
		public static void DeleteIlceBilgi(int ilceKodu)
		{
			Database.ExecSQL("DELETE FROM Ilce WHERE IlceKodu = " + ilceKodu.ToString());
			// The district's stored times go with it.
			Database.ExecSQL("DELETE FROM Vakit WHERE IlceKodu = " + ilceKodu.ToString());
		}
		public static void SaveIlceBilgi(IlceBilgi ilceBilgi)
		{
			var temp = GetIlceBilgi(ilceBilgi.IlceKodu);
			// Inserts only a new district; an existing row is left as it is. The automatic code -2
			// comes back from GetIlceBilgi as -2, so it is never inserted.
			if (temp.IlceKodu == 0)
			{
				var values = new ContentValues();
				values.Put("IlceKodu", ilceBilgi.IlceKodu);
				values.Put("IlceAdi", ilceBilgi.IlceAdi);
				values.Put("KibleAcisi", ilceBilgi.KibleAcisi);
				values.Put("KabeyeUzaklik", ilceBilgi.KabeyeUzaklik);
				values.Put("Latitude", ilceBilgi.Latitude);
				values.Put("Longitude", ilceBilgi.Longitude);
				Database.Insert("Ilce", null, values);
			}
		}

		public static VakitBilgi[] GetVakitArray(int ilceKodu)
		{
			List<VakitBilgi> ret = new List<VakitBilgi>();

			string sql = $@"SELECT * FROM Vakit 
                        WHERE IlceKodu = {ilceKodu.ToString()}";
			var rows = ExecuteQuery(sql);
			foreach (var row in rows)
			{
				VakitBilgi item = new VakitBilgi();
				item.Imsak = (string)row["Imsak"];
				item.Gunes = (string)row["Gunes"];
				item.Ogle = (string)row["Ogle"];
				item.Ikindi = (string)row["Ikindi"];
				item.Aksam = (string)row["Aksam"];
				item.Yatsi = (string)row["Yatsi"];
				item.GunesDogus = (string)row["GunesDogus"];
				item.GunesBatis = (string)row["GunesBatis"];
				item.HicriTarih = (string)row["HicriTarih"];
				item.MiladiTarih = (string)row["MiladiTarih"];
				ret.Add(item);
			}

			return ret.ToArray();
		}

		public static void SaveVakitBilgi(int ilceKodu, VakitBilgi[] vakitInfoArray)
		{
			// An empty or null list leaves the stored times untouched rather than clearing them.
			if (vakitInfoArray == null || vakitInfoArray.Length == 0)
				return;

			// Otherwise all rows of the district are replaced by the given list.
			Database.ExecSQL("DELETE FROM Vakit WHERE IlceKodu = " + ilceKodu);
			foreach (var vakitInfo in vakitInfoArray)
			{
				var values = new ContentValues();
				values.Put("IlceKodu", ilceKodu);
				values.Put("Imsak", vakitInfo.Imsak);
				values.Put("Gunes", vakitInfo.Gunes);
				values.Put("Ogle", vakitInfo.Ogle);
				values.Put("Ikindi", vakitInfo.Ikindi);
				values.Put("Aksam", vakitInfo.Aksam);
				values.Put("Yatsi", vakitInfo.Yatsi);
				values.Put("GunesDogus", vakitInfo.GunesDogus);
				values.Put("GunesBatis", vakitInfo.GunesBatis);
				values.Put("HicriTarih", vakitInfo.HicriTarih);
				values.Put("MiladiTarih", vakitInfo.MiladiTarih);
				Database.Insert("Vakit", null, values);
			}
		}
	}
}

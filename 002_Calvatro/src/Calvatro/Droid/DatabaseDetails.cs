/*
 * Implements a platform service on Android that the shared Xamarin.Forms code can obtain through
 * the dependency registration on the assembly attribute. It handles SQLite database files, text
 * files, images, phone calls and SMS. Every file path is built by joining the given name onto the
 * app's Personal folder, so callers pass bare file names. The database methods open a fresh
 * connection on each call and report results as strings: "0" or "0~" for success, "1~" plus the
 * exception message for failure. Query results are flattened into text, with "#C#" after every
 * field and "~R~" after every row, and callers split on those markers.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Environment = System.Environment;
using Mono.Data.Sqlite;
using Calvatro.Droid;

[assembly: Dependency(typeof(DatabaseDetails))]

namespace Calvatro.Droid
{
    /// <summary>
    /// Each public method opens and releases its own resources, so no state is kept between calls
    /// and they can be called in any order.
    /// </summary>
    public class DatabaseDetails : iMyInterface
    {
        public DatabaseDetails()
        {
        }

        /// <summary>
        /// Returns a fixed literal and ignores all device state.
        /// </summary>
        public string getString()
        {
            return "Jordan Smith";
        }

        /// <summary>
        /// Returns "0" even when no file with that name exists, so "0" does not prove anything was
        /// deleted; any exception gives "1" with no message.
        /// </summary>
        public string db_delete_file(string dbName)
        {
            try
            {
                string dbPath = Path.Combine(
                  System.Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                  dbName);

                // Check if file exists
                if (File.Exists(dbPath))
                {
                    // If file found, delete it
                    File.Delete(dbPath);
                }
                return "0";
            }
            catch
            {
                return "1";
            }
        }

        /// <summary>
        /// The copy lands in the same Personal folder as the source. A missing source still returns
        /// "0". File.Copy does not overwrite here, so an existing target makes it throw, and the
        /// method returns "1".
        /// </summary>
        public string db_copy_file(string dbName, string newdbName)
        {
            try
            {
                string srcdbPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string dbPath = Path.Combine(srcdbPath, dbName);
                string newdbPath = Path.Combine(srcdbPath, newdbName);
                if (File.Exists(dbPath))
                {
                    // If file found, copy it
                    File.Copy(dbPath, newdbPath);
                }
                return "0";
            }
            catch
            {
                return "1";
            }
        }

        /// <summary>
        /// Copies a database packaged in the app's assets into the Personal folder, 1024 bytes at a
        /// time, and returns "1~" plus the message on any failure.
        /// </summary>
        public string db_copy_file_2(string dbName)
        {
            dbName = "emed.sqlite";

            try
            {
                string srcdbPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                Stream assetsDb = Forms.Context.Assets.Open(dbName);
                // FileMode.Create truncates any existing file, so an earlier copy and any changes
                // made to it are replaced by the packaged asset.
                FileStream targetDb = new FileStream(
                    Path.Combine(srcdbPath, dbName),
                    FileMode.Create);
                var buffer = new byte[1024];
                int read;
                // Read returns 0 only at the end of the stream. Each write uses the actual count
                // read, so a short final chunk such as 300 bytes is not padded to 1024.
                while ((read = assetsDb.Read(buffer, 0, 1024)) > 0)
                {
                    targetDb.Write(buffer, 0, read);
                }
                targetDb.Flush();
                targetDb.Close();
                assetsDb.Close();
                return "0";
            }
            catch (Exception ex)
            {
                return "1~" + ex.Message;
            }
        }

        /// <summary>
        /// Copies one stream into another in 256-byte chunks and then closes both, so neither
        /// stream can be used by the caller afterwards.
        /// </summary>
        void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        }

        /// <summary>
        /// The existence check runs before the try block, so an existing file gives "2~Already
        /// Exists" without being touched. Only a failure inside CreateFile produces "1~".
        /// </summary>
        public string db_create_file(string dbName)
        {
            string dbPath = Path.Combine(
              Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            if (File.Exists(dbPath))
            {
                return "2~Already Exists";
            }
            try
            {
                SqliteConnection.CreateFile(dbPath);
                return "0~";
            }
            catch (Exception ex)
            {
                return "1~" + ex.Message;
            }
        }

        /// <summary>
        /// Runs one statement inside a transaction. If ExecuteNonQuery throws, Commit is skipped
        /// and disposing the transaction discards the change before "1~" is returned.
        /// </summary>
        public string db_non_query(string dbName, string query)
        {
            string dbPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath);

            try
            {
                conn.Open();
                using (SqliteCommand comm = conn.CreateCommand())
                {
                    using (var transaction = conn.BeginTransaction())
                    {
                        comm.CommandText = query;
                        comm.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                conn.Close();
                return "0~";
            }
            catch (Exception ex)
            {
                return "1~" + ex.Message;
            }
        }

        public string db_insert_bulk(string dbName, string query,
            string data)
        {
            // Example: data "~R~a#C#b#C#~R~" splits into ["", "a#C#b#C#", ""]. The loop below
            // skips the first and last pieces, so only the middle record is inserted.
            string[] str1 = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] str2;

            string dbPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath);
            try
            {
                conn.Open();
                using (SqliteCommand comm = conn.CreateCommand())
                {
                    using (var transaction = conn.BeginTransaction())
                    {
                        for (int i = 1; i < str1.Length - 1; i++)
                        {
                            string uquery = query;
                            // Parameters from the previous row are cleared so that @p0, @p1 and so
                            // on are bound again for each row.
                            comm.Parameters.Clear();
                            str2 = str1[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                            // Stopping one before the end drops the empty piece after the trailing
                            // "#C#". For "a#C#b#C#", the fields are "a" and "b", and the query
                            // gains "(@p0),(@p1),".
                            for (int j = 0; j < str2.Length - 1; j++)
                            {
                                // Parentheses in values become "^*" and "^#", single quotes and
                                // pipes are removed, and double quotes become spaces, so stored
                                // values differ from the input.
                                str2[j] = str2[j].Replace("(", "^*");
                                str2[j] = str2[j].Replace(")", "^#");
                                str2[j] = str2[j].Replace("'", "");
                                str2[j] = str2[j].Replace('"', ' ');
                                str2[j] = str2[j].Replace("|", "");
                                string paramName = "@p" + j;
                                uquery = uquery + "(" + paramName + ")" + ",";
                                comm.Parameters.AddWithValue(paramName, str2[j]);
                            }
                            // Drops the trailing comma and closes the list, which gives prefix +
                            // "(@p0),(@p1))". If a record has no "#C#", no group is added and this
                            // strips the last character of the prefix itself.
                            uquery = uquery.Substring(0, uquery.Length - 1);
                            uquery += ")";
                            comm.CommandText = uquery;
                            comm.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                }
                conn.Close();
                return "0~";
            }
            catch (Exception ex)
            {
                return "1~" + ex.Message;
            }
        }

        /// <summary>
        /// Reads the first colnums columns of each row. Asking for more columns than the query
        /// returns makes GetValue throw, so the result is "1~" plus the message. A query with no
        /// rows returns an empty string, not "0~".
        /// </summary>
        public string db_data_reader(string dbName, string query, int colnums)
        {
            string dbPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            string str = "";
            SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath);
            try
            {
                conn.Open();
                using (SqliteCommand comm = conn.CreateCommand())
                {
                    comm.CommandText = query;
                    SqliteDataReader reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        for (int i = 1; i <= colnums; i++)
                        {
                            // The null-conditional turns a null value into an empty field, so a
                            // row (5, null) with colnums 2 becomes "5#C##C#".
                            str = str + reader.GetValue(i - 1)?.ToString() + "#C#";
                        }
                        str += "~R~";
                    }
                }
                conn.Close();
                return str;
            }
            catch (Exception ex)
            {
                return "1~" + ex.Message;
            }
        }

        /// <summary>
        /// Like db_data_reader, but it uses every column and puts a header row of column names
        /// first, for example "id#C#name#C#~R~1#C#x#C#~R~".
        /// </summary>
        public string db_data_reader_with_column(string dbName, string query)
        {
            string dbPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            string str = "";
            SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath);
            try
            {
                conn.Open();
                using (SqliteCommand comm = conn.CreateCommand())
                {
                    comm.CommandText = query;
                    SqliteDataReader reader = comm.ExecuteReader();
                    int count = 0;
                    while (reader.Read())
                    {
                        // The header is added only while reading the first row, so a query with no
                        // rows returns an empty string without column names.
                        if (count == 0)
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                str = str + reader.GetName(i) + "#C#";
                            }
                            str += "~R~";
                            count = 1;
                        }
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            str = str + reader.GetValue(i)?.ToString() + "#C#";
                        }
                        str += "~R~";
                    }
                }
                conn.Close();
                return str;
            }
            catch (Exception ex)
            {
                return "1~" + ex.Message;
            }
        }

        /// <summary>
        /// Opens the connection and sets the command text, but never runs the command. A successful
        /// open returns "0" and any exception returns "1".
        /// </summary>
        public string db_data_scalar(string dbName, string query)
        {
            string dbPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath);
            try
            {
                conn.Open();
                using (SqliteCommand comm = conn.CreateCommand())
                {
                    comm.CommandText = "SELECT COUNT(*) FROM [Items]";
                    comm.CommandText = query;
                }
                conn.Close();
                return "0";
            }
            catch
            {
                return "1";
            }
        }

        /// <summary>
        /// Both branches append data plus a newline. The first creates the file when it is missing,
        /// and the second appends when it exists.
        /// </summary>
        public string file_write_data(string fileName, string data)
        {
            string path1 = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

            // This text is always added, making the file longer over time
            // if it is not deleted.
            if (!File.Exists(path1))
            {
                // Create a file to write to.
                using (StreamWriter sw = File.CreateText(path1))
                {
                    sw.WriteLine(data);
                }
            }
            else
            {
                using (StreamWriter sw = new StreamWriter(path1, true))
                {
                    sw.WriteLine(data);
                }
            }
            return "0";
        }

        /// <summary>
        /// A missing file returns an empty string, so callers cannot tell a missing file from an
        /// empty one.
        /// </summary>
        public string file_read_data(string fileName)
        {
            string path1 = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

            if (!File.Exists(path1))
            {
                return "";
            }

            using (StreamReader sr = new StreamReader(path1))
            {
                return sr.ReadToEnd();
            }
        }

        public void PlayAudioFile(string fileName)
        {
        }

        public void close_Application()
        {
            // Kills the app's own process by its id, so nothing after this call runs.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        public bool check_website_response()
        {
            return true;
        }

        /// <summary>
        /// Reads the whole file into memory. The length is cast to int, so it assumes the image is
        /// smaller than 2 GB.
        /// </summary>
        public byte[] ToByteArray(string imageLocation)
        {
            var fileInfo = new FileInfo(imageLocation);
            var length = fileInfo.Length;
            return new BinaryReader(new FileStream(imageLocation, FileMode.Open, System.IO.FileAccess.Read)).ReadBytes((int)length);
        }

        /// <summary>
        /// Passes the work to clImageResize.ResizeImageAndroid and returns its bytes unchanged.
        /// </summary>
        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            return clImageResize.ResizeImageAndroid(imageData, width, height);
        }

        /// <summary>
        /// Returns false if there is no Forms context, or if the availability check rejects the
        /// call intent. It returns true only after the dial activity has been started.
        /// </summary>
        public bool Dial(string number)
        {
            var context = Forms.Context;
            if (context == null)
                return false;
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionCall);
            // The "tel:" scheme is what lets ActionCall route the number to a dialer.
            intent.SetData(Android.Net.Uri.Parse("tel:" + number));
            if (clPhoneCall.IsIntentAvailable(context, intent))
            {
                context.StartActivity(intent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens an SMS composer for the number with an empty body. A missing context or any
        /// exception while starting the activity returns false.
        /// </summary>
        public bool sendsms(string number)
        {
            try
            {
                string smsNumber = "smsto:" + number;
                var context = Forms.Context;
                if (context != null)
                {
                    Android.Net.Uri smsUri = Android.Net.Uri.Parse(smsNumber);

                    var intent = new Android.Content.Intent(Android.Content.Intent.ActionSendto, smsUri);
                    intent.PutExtra("sms_body", "");

                    context.StartActivity(intent);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

    }

    /// <summary>
    /// Helper that decides whether a call intent can be started on this device.
    /// </summary>
    public class clPhoneCall
    {
        public static bool IsIntentAvailable(Android.Content.Context context, Android.Content.Intent intent)
        {
            var packageManager = context.PackageManager;

            // Any service or activity that can handle the intent is enough to return true.
            var list = packageManager.QueryIntentServices(intent, 0)
                .Union(packageManager.QueryIntentActivities(intent, 0));
            if (list.Any())
                return true;

            // With no handler found, it falls back to the telephony type, so a device with any
            // phone radio still counts as able to call.
            var manager = Android.Telephony.TelephonyManager.FromContext(context);
            return manager.PhoneType != Android.Telephony.PhoneType.None;
        }
    }
}

/*
 * Declares the platform-specific services that shared code calls through one interface. These
 * cover database operations keyed by a database name that take query text and return a string,
 * plain file read and write, bulk insert, and audio playback. They also cover closing the app,
 * loading and resizing image bytes, a website response check and dialling a number.
 */
namespace Calvatro
{
    public interface iMyInterface
    {
        string getString();


        string db_delete_file(string dbName);
        string db_copy_file(string dbName, string newdbName);
        string db_copy_file_2(string dbName);
        string db_create_file(string dbName);
        string db_non_query(string dbName, string query);

        /// <summary>
        /// colnums is an int passed with the query.
        /// </summary>
        string db_data_reader(string dbName, string query, int colnums);
		 string db_data_reader_with_column(string dbName, string query);
        /// <summary>
        /// Like the other db_ members, this returns its outcome as a string, so callers must parse
        /// any numeric result themselves.
        /// </summary>
        string db_data_scalar(string dbName, string query);

        string file_write_data(string fileName, string data);
        string file_read_data(string fileName);
        string db_insert_bulk(string dbName, string query, string data);

        void PlayAudioFile(string fileName);
        void close_Application();
        byte[] ToByteArray(string imageLocation);
        bool check_website_response();
        /// <summary>
        /// Takes raw image bytes plus float width and height, and returns a new byte array.
        /// </summary>
        byte[] ResizeImage(byte[] imageData, float width, float height);
        bool Dial(string number);
    }
}

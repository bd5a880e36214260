/*
 * Groups shared constants: web service method names, local SQLite file names and service or image
 * base addresses.
 */
using Xamarin.Forms;

namespace Calvatro
{
    public class constantsDB
    {
        #region POLO SERVICE NAMES

        /// <summary>
        /// Method names are suffixes for the service base address below; they are not full
        /// endpoints.
        /// </summary>
        public const string ws_singlevar = "GetData_singlevar";
        public const string ws_novar = "GetData_novar";
        public const string ws_twovar = "GetData_twovar";

        public const string ws_logincheck = "GetCheckLogin";
        public const string ws_Insert = "Insert_Data";
        /// <summary>
        /// Other pages write "Polo.db3" as a literal, so changing this constant does not move those
        /// calls.
        /// </summary>
        public const string dbNameNew = "Polo.db3";
        public const string dbNameNew2 = "cylavo2.db3";
        public const string dbNameMemLib = "Bhcdir.sqlite";
        public const string dbjudges = "Judges2.sqlite";
        public const string webServiceName = "https://cms-api.example/api/polo/";
        public const string restServiceName = "https://cms-api.example/api/rest/";
        public const string lisServiceName = "https://lis-api.example/api/lis/RegisterPatient";
        public const string profileImage = "http://profiles.example/Images/";
        /// <summary>
        /// page_View_Photo builds image addresses from its own literal with the same prefix, not
        /// from this constant.
        /// </summary>
        public const string otherImage = "http://images.example/img/";
        public const string cmsName = "https://cms.example/";
        public const string postws_name = "https://ws.example/api/club/Post_UpdJudgeLogin/";
        #endregion
    }
}

using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvatro
{
    /// <summary>
    /// Calls the lab's GetData procedures. The reply comes back as the server sends it, a quoted
    /// string; a failed call comes back as "IE~" and the exception's message in the same quotes.
    /// </summary>
    public class clWebService
    {
        static readonly HttpClient client = new HttpClient();

        public async Task<string> GetRest_Async_Main(string method, string param)
        {
            try
            {
                await Task.Yield(); // the reply comes back through the UI loop, as from a phone's network, never inside the caller
                return await client.GetStringAsync(constantsDB.webServiceName + method + "/" + param);
            }
            catch (Exception ex)
            {
                return "\"IE~" + ex.Message + "\"";
            }
        }
    }
}

/*
 * Sends and receives the app's data over one shared HttpClient per model type. The typed getters
 * turn the JSON reply into T or a List<T>, while the string getter and most posts return the reply
 * text unparsed. Each named post fixes a server path, and every call except the form post goes
 * through Get or Post.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Calvatro;
using Newtonsoft.Json;

namespace Plugin.RestClient
{
    /// <summary>
    /// The app's REST client: models go out and come back as JSON, paths are relative to
    /// constantsDB.restServiceName. String replies are returned as sent (quoted).
    /// </summary>
    public class RestClient<T>
    {
        /// <summary>
        /// Static in a generic class, so each closed type, such as RestClient&lt;Employee&gt;, gets
        /// its own client; relative paths join the base by URI rules, which drop its last segment
        /// unless it ends with a slash.
        /// </summary>
        static readonly HttpClient client = new HttpClient { BaseAddress = new Uri(constantsDB.restServiceName) };

        public async Task<List<T>> GetAsyncData(string path)
        {
            return JsonConvert.DeserializeObject<List<T>>(await Get(path));
        }

        public async Task<T> GetAsyncDataNoList(string path)
        {
            return JsonConvert.DeserializeObject<T>(await Get(path));
        }

        public Task<string> GetAsyncDataString(string path)
        {
            return Get(path);
        }

        public Task<string> PostAsyncData(T item)
        {
            return Post("Order/Save", item);
        }

        public Task<string> PostAsyncDataUser(T item)
        {
            return Post("Order/SaveUser", item);
        }

        public Task<string> PostAsyncDataNo(T item, string path)
        {
            return Post(path, item);
        }

        public async Task<T> PostAsyncDataNewUser(T item)
        {
            return JsonConvert.DeserializeObject<T>(await Post("User/New", item));
        }

        public Task<string> PostAsyncDataUpdUser(T item)
        {
            return Post("User/Update", item);
        }

        public Task<string> PostAsyncDataRegis(T item)
        {
            return Post("Registration/Save", item);
        }

        public Task<string> PostAsyncCancelData(T item)
        {
            return Post("Order/Cancel", item);
        }

        public async Task<string> PostAsyncDataPoloApi(string form)
        {
            // Posts form text to constantsDB.lisServiceName; unlike Post, an error status does not
            // throw, so the error body comes back as the reply.
            var response = await client.PostAsync(constantsDB.lisServiceName, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded"));
            return await response.Content.ReadAsStringAsync();
        }

        async Task<string> Get(string path)
        {
            await Task.Yield(); // the reply comes back through the UI loop, as from a phone's network, never inside the caller
            // GetStringAsync throws HttpRequestException on a non-success status, so the typed
            // getters never parse an error body.
            return await client.GetStringAsync(path);
        }

        async Task<string> Post(string path, T item)
        {
            await Task.Yield();
            var response = await client.PostAsync(path, new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            // Throws on any non-2xx status, so a caller awaiting a post gets an exception instead
            // of the error body.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}

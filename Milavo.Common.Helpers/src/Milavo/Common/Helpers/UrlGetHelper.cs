/*
 * Sends HTTP requests through one HttpClient per helper instance and wraps each answer as a
 * RestResult holding the request's path and query, the status code and the body text. The
 * constructors set the client's base address and default headers once. Get, Post and Delete all
 * forward to Exec, which adds per-request headers, picks how the body is encoded, sends the
 * request and reads the reply as a string. RestResult.ContentAs turns that text into a typed
 * object only when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Milavo.Common.Helpers
{
    public class UrlGetHelper : IUrlGetHelper
    {
        /// <summary>
        /// Packs the two arguments into a configuration and chains to the other constructor, so
        /// both ways of building share one setup path.
        /// </summary>
        public UrlGetHelper(string baseAddress = null, Dictionary<string, string> defaultHeaders = null)
            : this(new UrlGetHelperConfiguration
            {
                BaseAddress = baseAddress,
                DefaultHeaders = defaultHeaders

            })
        { }

        public UrlGetHelper(UrlGetHelperConfiguration config)
        {
            Client = new HttpClient();
            // The base address is set only when HasValue holds for the string. Relative urls
            // passed to Exec are then resolved against it.
            if (config.BaseAddress.HasValue())
            {
                Client.BaseAddress = new Uri(config.BaseAddress);
            }
            // Headers added here sit on the client itself, so they go out with every request this
            // instance sends.
            if(config.DefaultHeaders != null && config.DefaultHeaders.Any())
            {
                foreach (KeyValuePair<string, string> d in config.DefaultHeaders)
                {
                    Client.DefaultRequestHeaders.Add(d.Key, d.Value);
                }
            }
        }
        public HttpClient Client { get; }

        public async Task<RestResult> Get(string url, Dictionary<string, string> headers = null)
        {
            return await Exec(HttpMethod.Get, url, headers: headers);

        }
        public async Task<RestResult> Post(string url, object data, Dictionary<string, byte[]> files = null, Dictionary<string, string> headers = null)
        {
            return await Exec(HttpMethod.Post, url, data, files, headers);
        }

        public async Task<RestResult> Post(string url, Dictionary<string, string> data, Dictionary<string, byte[]> files = null, Dictionary<string, string> headers = null)
        {
            // The dictionary is passed as data with dataAsParameters left false, so without files
            // it is sent as a JSON body, not as form fields.
            return await Exec(HttpMethod.Post, url, data, files, headers);
        }

        public async Task<RestResult> Delete(string url, Dictionary<string, string> headers = null)
        {
            return await Exec(HttpMethod.Delete, url, headers: headers);

        }

        /// <summary>
        /// Builds and sends every request of this helper. None of Get, Post or Delete passes
        /// dataAsParameters as true, so a form-urlencoded body comes only from calling Exec
        /// directly.
        /// </summary>
        public async Task<RestResult> Exec(HttpMethod method,
                                            string url,
                                            object data = null,
                                            Dictionary<string, byte[]> files = null,
                                            Dictionary<string, string> headers = null,
                                            bool dataAsParameters = false)
        {
            var request = new HttpRequestMessage(method, url);
            if (headers != null && headers.Any())
            {
                foreach (KeyValuePair<string, string> d in headers)
                {
                    // Per-request headers go on the message and are sent alongside the client's
                    // default headers.
                    request.Headers.Add(d.Key, d.Value);
                }
            }

            if (files != null && files.Any())
            {
                // Files make the request a multipart form: the data members become its fields and
                // each file a part named by its key.
                var form = new MultipartFormDataContent();
                // The data object is flattened by a JSON round trip into a string dictionary with
                // default-valued members left out, and each entry becomes one form field.
                if (data != null)
                    foreach (var d in data.ToJson(JsonExtensions.JsonOptionFlags.IgnoreDefaults).JsonTo<Dictionary<string, string>>(JsonExtensions.JsonOptionFlags.IgnoreDefaults))
                        form.Add(new StringContent(d.Value), d.Key);
                foreach (var f in files)
                    form.Add(new ByteArrayContent(f.Value), f.Key, f.Key);
                request.Content = form;
            }
            else if (data != null)
            {
                if (!dataAsParameters)
                {
                    // Without files and with dataAsParameters false, the whole object is
                    // serialized as a UTF-8 JSON body.
                    request.Content = new StringContent(data.ToJson(JsonExtensions.JsonOptionFlags.IgnoreDefaults), Encoding.UTF8, "application/json");
                }
                else
                {
                    // Uses the same JSON flattening as the multipart branch, but sends the entries
                    // as application/x-www-form-urlencoded content.
                    var dict = data.ToJson(JsonExtensions.JsonOptionFlags.IgnoreDefaults).JsonTo<Dictionary<string, string>>(JsonExtensions.JsonOptionFlags.IgnoreDefaults);
                    request.Content = new FormUrlEncodedContent(dict);
                }
            }
            try {
                // A non-success status does not throw here; it is returned in the RestResult along
                // with the body, which is read as text whatever the status.
                var response = await Client.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();
                // Only the path and query of the request URI are kept, not the scheme or host.
                return new RestResult(request.RequestUri.PathAndQuery, response.StatusCode, content);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the delegate synchronously and returns its result unchanged. The generic form also
        /// deserializes the content through ContentAs.
        /// </summary>
        public RestResult Parse(Func<RestResult> f) => f.Invoke();
        public T Parse<T>(Func<RestResult> f) => f.Invoke().ContentAs<T>();
    }

    public class UrlGetHelperConfiguration
    {
        public String BaseAddress { get; set; }
        public Dictionary<string, string> DefaultHeaders { get; set; }
    }
    public class RestResult
    {
        public RestResult() { }
        public RestResult(string url, HttpStatusCode statusCode, string content)
        {
            RequestUrl = url;
            StatusCode = statusCode;
            Content = content;
        }

        public string RequestUrl { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string Content { get; set; }


        /// <summary>
        /// When IsEmpty holds for Content this returns default(T), such as null for a class or 0
        /// for int. Otherwise it deserializes with no option flags, unlike request bodies, which
        /// are serialized with defaults ignored.
        /// </summary>
        public T ContentAs<T>()
        {
            if (Content.IsEmpty())
                return default(T);
            return Content.JsonTo<T>(JsonExtensions.JsonOptionFlags.None);
        }
    }


    /// <summary>
    /// Covers the request methods only. Client and the Parse helpers are reachable only through the
    /// concrete class.
    /// </summary>
    public interface IUrlGetHelper
    {
        Task<RestResult> Get(string url, Dictionary<string, string> headers = null);
        Task<RestResult> Post(string url, object data, Dictionary<string, byte[]> files = null, Dictionary<string, string> headers = null);
        Task<RestResult> Post(string url, Dictionary<string, string> data, Dictionary<string, byte[]> files = null, Dictionary<string, string> headers = null);
        Task<RestResult> Delete(string url, Dictionary<string, string> headers = null);
        Task<RestResult> Exec(HttpMethod method,
                                string url,
                               object data = null,
                               Dictionary<string, byte[]> files = null,
                               Dictionary<string, string> headers = null,
                               bool dataAsParameters = false);
    }
}

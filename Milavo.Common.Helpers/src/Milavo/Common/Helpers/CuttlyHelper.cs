/*
 * Shortens a link through the Cutt.ly API, falling back to the original url whenever shortening
 * cannot be done. The synchronous Shorten blocks on ShortenAsync. ShortenAsync builds the request
 * from serviceUrl, sends it with UrlGetHelper, and reads the reply into the nested CuttlyResult
 * types.
 */
using System.Net;
using System.Threading.Tasks;
using Milavo.Common.Helpers;

namespace Milavo.Common.Helpers
{
    public static class CuttlyHelper
    {
        private const string serviceUrl = "https://cutt.ly/api/api.php?key={0}&short={1}";

        /// <summary>
        /// Blocks the caller until ShortenAsync finishes, and always uses the default userDomain of
        /// 0.
        /// </summary>
        public static string Shorten(string apiKey,string url)
        {
            return ShortenAsync(apiKey, url).Result;
        }
       
        public static async Task<string> ShortenAsync( string apiKey, string url, int userDomain = 0)
        {
            if (apiKey.IsEmpty())
                return url;

            var cuttlyUrl = serviceUrl;

            // The extra parameter goes after the {0} and {1} placeholders, so string.Format still
            // fills both.
            if (userDomain > 0)
                cuttlyUrl += $"&userDomain={userDomain}";

            var urlGetHelper = new UrlGetHelper();

            // The url is escaped into the query, so its own query string stays one parameter.
            var queryUrl = string.Format(cuttlyUrl, apiKey, WebUtility.UrlEncode(url));

            var getResult = await urlGetHelper.Get(queryUrl);

            if (getResult.StatusCode != HttpStatusCode.OK)
                return url;

            var cuttlyResult = getResult.ContentAs<CuttlyResult>();

            // A missing body, Url object or ShortLink gives back the unshortened url rather than
            // null.
            return cuttlyResult?.Url?.ShortLink ?? url;
        }

        public class CuttlyResult
        {
            public CuttlyData Url { get; set; }

            public class CuttlyData
            {
                public int Status { get; set; }

                public string FullLink { get; set; }

                public string ShortLink { get; set; }

                public string Title { get; set; }
            }
        }
    }
}

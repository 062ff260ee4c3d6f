/*
 * Common reply shape: a numeric code paired with a message text.
 */
using Milavo.OfflineApp.Models;

namespace Milavo.OfflineApp.Entities
{
    public interface IApiResult
    {
        int Code { get; set; }
        string Msg { get; set; }
    }
}

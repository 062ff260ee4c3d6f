/*
 * Declares the server endpoints for Refit: one GET, whose query parameters are named a and s, and
 * six POSTs that each take a single request object. Routes resolve against the HttpClient's base
 * address; Ping returns raw text, and the others return ApiResult wrappers.
 */
using System;
using System.Threading.Tasks;
using Milavo.OfflineApp.Entities;
using Milavo.OfflineApp.Models;
using Refit;

namespace Milavo.OfflineApp.Services
{
    public interface IRestApi
    {
        [Get("/ping/offline")]
        Task<string> Ping([AliasAs("a")] Guid? accountUid = null, [AliasAs("s")] string signature = "");

        [Post("/auth/offline-login")]
        Task<ApiResult<OfflineLoginRes>> Login(OfflineLoginReq req);

        [Post("/offline-data")]
        Task<ApiResult<Data>> GetData(OfflineDataReq req);

        [Post("/offline-data-trivia")]
        Task<ApiResult<DataTrivia>> GetDataTrivia(OfflineDataReq req);

        [Post("/logs/view")]
        Task<ApiResult> LogVideoEvent(OfflineViewActionReq req);

        [Post("/offline-exam")]
        Task<ApiResult> AddExam(UserExam req);

        [Post("/offline-challenge/1")]
        Task<ApiResult> AddTriviaGame(TriviaGame req);
    }
}

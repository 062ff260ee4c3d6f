/*
 * Implements IRestApi by turning every call into a Refit request. Each method packs its arguments
 * into an object array, asks the shared IRequestBuilder for the request function that matches the
 * method's name and parameter types, and invokes that function with the stored HttpClient. The
 * interface attributes therefore decide the HTTP verb, route and parameter names, while this class
 * only passes values through. Each endpoint appears twice, as a public method and as an explicit
 * IRestApi implementation, with identical bodies.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Threading.Tasks;

namespace Refit.Implementation {
    /// <summary>
    /// Static container that keeps the implementation type nested; its attributes exclude it from
    /// coverage, debugger stepping and editor listings.
    /// </summary>
    [ExcludeFromCodeCoverage, DebuggerNonUserCode, Milavo.OfflineAppRefitInternalGenerated.Preserve]
    [Obfuscation(Exclude = true), EditorBrowsable(EditorBrowsableState.Never)]
    static class Generated
    {
        /// <summary>
        /// Private nested class, so outside code can reach it only through an IRestApi reference.
        /// </summary>
        [ExcludeFromCodeCoverage, DebuggerNonUserCode, Milavo.OfflineAppRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude = true), EditorBrowsable(EditorBrowsableState.Never)]
        class MilavoOfflineAppServicesIRestApi : Milavo.OfflineApp.Services.IRestApi
        {
            /// <summary>
            /// Every request is sent through this client, so its base address and default headers
            /// apply to all endpoints.
            /// </summary>
            public System.Net.Http.HttpClient Client { get; }
/// <summary>
/// Maps an interface method name plus its parameter types to a callable that sends the request.
/// </summary>
readonly IRequestBuilder requestBuilder;
            
            /// <summary>
            /// Both dependencies are stored as given; a null builder surfaces only when the first
            /// call is made.
            /// </summary>
            public MilavoOfflineAppServicesIRestApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
    
            
    /// <summary>
    /// Public Ping, identical to the explicit IRestApi.Ping below, which is the one reached through
    /// an interface reference.
    /// </summary>
    public Task<System.String> Ping(System.Nullable<System.Guid> accountUid, System.String signature)
    {
        // Argument order must match the Type array on the next line and the interface's parameter
        // order; a null accountUid is boxed as plain null.
        var arguments = new object[] { accountUid, signature };
        // The Type array selects the method by exact parameter types, so any change to the
        // interface signature must be mirrored here or the lookup fails.
        var func = requestBuilder.BuildRestResultFuncForMethod("Ping", new Type[] { typeof(System.Nullable<System.Guid>), typeof(System.String), });
        // The function returns object, so it is cast to the interface's task type; the
        // null-forgiving operator adds no runtime check.
        return (Task<System.String>)func(Client, arguments)!;
    }

    public Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.OfflineLoginRes>> Login(Milavo.OfflineApp.Models.OfflineLoginReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("Login", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineLoginReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.OfflineLoginRes>>)func(Client, arguments)!;
    }

    /// <summary>
    /// GetData and GetDataTrivia take the same request type, so only the method name tells the
    /// builder which endpoint and result type to use.
    /// </summary>
    public Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.Data>> GetData(Milavo.OfflineApp.Models.OfflineDataReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("GetData", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineDataReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.Data>>)func(Client, arguments)!;
    }

    public Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.DataTrivia>> GetDataTrivia(Milavo.OfflineApp.Models.OfflineDataReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("GetDataTrivia", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineDataReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.DataTrivia>>)func(Client, arguments)!;
    }

    /// <summary>
    /// Returns the non-generic ApiResult task, the form shared by LogVideoEvent, AddExam and
    /// AddTriviaGame.
    /// </summary>
    public Task<Milavo.OfflineApp.Entities.ApiResult> LogVideoEvent(Milavo.OfflineApp.Models.OfflineViewActionReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("LogVideoEvent", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineViewActionReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult>)func(Client, arguments)!;
    }

    public Task<Milavo.OfflineApp.Entities.ApiResult> AddExam(Milavo.OfflineApp.Models.UserExam req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("AddExam", new Type[] { typeof(Milavo.OfflineApp.Models.UserExam), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult>)func(Client, arguments)!;
    }

    public Task<Milavo.OfflineApp.Entities.ApiResult> AddTriviaGame(Milavo.OfflineApp.Models.TriviaGame req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("AddTriviaGame", new Type[] { typeof(Milavo.OfflineApp.Models.TriviaGame), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult>)func(Client, arguments)!;
    }

    /// <summary>
    /// The explicit IRestApi implementations start here; calls through the interface run these, and
    /// each mirrors its public twin above.
    /// </summary>
    System.Threading.Tasks.Task<System.String> Milavo.OfflineApp.Services.IRestApi.Ping(System.Nullable<System.Guid> accountUid, System.String signature)
    {
        var arguments = new object[] { accountUid, signature };
        var func = requestBuilder.BuildRestResultFuncForMethod("Ping", new Type[] { typeof(System.Nullable<System.Guid>), typeof(System.String), });
        return (Task<System.String>)func(Client, arguments)!;
    }

    System.Threading.Tasks.Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.OfflineLoginRes>> Milavo.OfflineApp.Services.IRestApi.Login(Milavo.OfflineApp.Models.OfflineLoginReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("Login", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineLoginReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.OfflineLoginRes>>)func(Client, arguments)!;
    }

    System.Threading.Tasks.Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.Data>> Milavo.OfflineApp.Services.IRestApi.GetData(Milavo.OfflineApp.Models.OfflineDataReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("GetData", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineDataReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.Data>>)func(Client, arguments)!;
    }

    System.Threading.Tasks.Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.DataTrivia>> Milavo.OfflineApp.Services.IRestApi.GetDataTrivia(Milavo.OfflineApp.Models.OfflineDataReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("GetDataTrivia", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineDataReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult<Milavo.OfflineApp.Models.DataTrivia>>)func(Client, arguments)!;
    }

    System.Threading.Tasks.Task<Milavo.OfflineApp.Entities.ApiResult> Milavo.OfflineApp.Services.IRestApi.LogVideoEvent(Milavo.OfflineApp.Models.OfflineViewActionReq req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("LogVideoEvent", new Type[] { typeof(Milavo.OfflineApp.Models.OfflineViewActionReq), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult>)func(Client, arguments)!;
    }

    System.Threading.Tasks.Task<Milavo.OfflineApp.Entities.ApiResult> Milavo.OfflineApp.Services.IRestApi.AddExam(Milavo.OfflineApp.Models.UserExam req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("AddExam", new Type[] { typeof(Milavo.OfflineApp.Models.UserExam), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult>)func(Client, arguments)!;
    }

    /// <summary>
    /// Like every method here, this one asks the builder for its request function again on each
    /// call.
    /// </summary>
    System.Threading.Tasks.Task<Milavo.OfflineApp.Entities.ApiResult> Milavo.OfflineApp.Services.IRestApi.AddTriviaGame(Milavo.OfflineApp.Models.TriviaGame req)
    {
        var arguments = new object[] { req };
        var func = requestBuilder.BuildRestResultFuncForMethod("AddTriviaGame", new Type[] { typeof(Milavo.OfflineApp.Models.TriviaGame), });
        return (Task<Milavo.OfflineApp.Entities.ApiResult>)func(Client, arguments)!;
    }
}
}
}

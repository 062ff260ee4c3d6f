/*
 * Carries a status code and message, with an optional typed payload in the generic form. Ok and
 * the parameterless constructors leave Code at 0, while the other factories set 99, 400, 401, 404
 * or 9. Implicit operators let a method returning ApiResult<T> return a bare T or a plain
 * ApiResult. They also let an ApiResult<T> stand where ApiResult is expected, which drops Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Milavo.OfflineApp.Entities
{
	public class ApiResult : IApiResult
	{
		[System.ComponentModel.DefaultValue("")]
		public string Msg { get; set; } = string.Empty;

		public ApiResult()
		{
		}

		public ApiResult(int code, string msg = "") : this()
		{
			Code = code;
			Msg = msg;
		}

		public int Code { get; set; }

		/// <summary>
		/// Code keeps its default 0 here, and the login commands treat only Code &gt; 0 as failure.
		/// </summary>
		public static ApiResult Ok(string msg = "")
			=> new ApiResult { Msg = msg };

		public static ApiResult NotSignedIn()
			=> new ApiResult(99, "Not signed in");

		public static ApiResult BadRequest(string msg = "Bad Request")
			=> new ApiResult(400, msg);

		public static ApiResult NotFound(string msg = "Not Found")
			=> new ApiResult(404, msg);

		public static ApiResult Error(int code, string msg) => new ApiResult(code, msg);
		public static ApiResult Error(string msg) => new ApiResult(9, msg);
		public static ApiResult Error(Exception ex) => new ApiResult(9, ex.Message);
		public static ApiResult NotAuthorized(string msg = "") => new ApiResult(401, msg);

		public static ApiResult Convert(IApiResult source)
		{
			return new ApiResult { Code = source.Code, Msg = source.Msg };
		}
	}

	public class ApiResult<T> : IApiResult
	{
		[System.ComponentModel.DefaultValue("")]
		public string Msg { get; set; } = string.Empty;

		public ApiResult()
		{
		}

		public ApiResult(T data)
		{
			Data = data;
		}

		public ApiResult(ApiResult result)
		{
			Code = result.Code;
			Msg = result.Msg;
		}

		public T? Data { get; set; }

		public int Code { get; set; }

		public static implicit operator ApiResult<T>(T value) => new ApiResult<T>(value);
		/// <summary>
		/// Lifts a failure into any typed result by copying Code and Msg and leaving Data at
		/// default. This is what lets a method returning ApiResult&lt;T&gt; return
		/// ApiResult.NotFound().
		/// </summary>
		public static implicit operator ApiResult<T>(ApiResult result) => new ApiResult<T>(result);
		public static implicit operator ApiResult(ApiResult<T> result) => new ApiResult(result.Code, result.Msg);

		public ApiResult<TTarget> ConvertDataTo<TTarget>(Func<T, TTarget> convert)
			=> new ApiResult<TTarget>
			{
				Code = this.Code,
				Msg = this.Msg,
				Data = convert(this.Data)
			};

		/// <summary>
		/// Casts Data to IEnumerable&lt;TSource&gt; and maps it lazily with Select, so convert runs
		/// only when the result is enumerated.
		/// </summary>
		public ApiResult<IEnumerable<TTarget>> ConvertListItemTo<TSource, TTarget>(Func<TSource?, TTarget> convert)
			=> new ApiResult<IEnumerable<TTarget>>
			{
				Code = this.Code,
				Msg = this.Msg,
				Data = (this.Data as IEnumerable<TSource>).Select(convert)
			};
	}
}

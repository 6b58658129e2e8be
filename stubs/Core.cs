// Stand-in for the portal framework that hosts the Security module: Welririx.Core.
using System;

namespace Welririx.Core
{
    /// <summary>
    /// Outcome of a framework call: success (possibly with no data found) or failure.
    /// </summary>
    public class Result
    {
        public static readonly Result Success = new Result(false, false, null);
        public static readonly Result NoDataFound = new Result(false, true, null);

        public bool HasFailed { get; }
        public bool IsSuccess => !HasFailed;
        public bool IsNoDataFound { get; }
        public string Message { get; }

        Result(bool failed, bool noData, string message)
        {
            HasFailed = failed;
            IsNoDataFound = noData;
            Message = message;
        }

        public static Result Fail(string message) => new Result(true, false, message);

        // Fails when either side failed
        public static Result operator +(Result a, Result b) => a.HasFailed ? a : b.HasFailed ? b : a;

        public override string ToString() => HasFailed ? "Failed: " + Message : IsNoDataFound ? "NoDataFound" : "Success";
    }

    public static class Converter
    {
        public static int CastToInt(object value) => Convert.ToInt32(value);
        public static string CastToString(object value) => Convert.ToString(value);
    }

    public static class NullDefault
    {
        // The value a business object holds for an empty (null) date
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }

    public static class ServerApplication
    {
        public static DateTime GetDateToday() => DateTime.Today;
    }
}

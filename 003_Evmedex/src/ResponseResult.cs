/*
 * Wraps an AmicableResult as an API response that exposes status, message, success and, for typed
 * results, a payload. Untyped results become EmptyResponseResult, which never has a payload; typed
 * results become ResponseResult<T>, either built directly or through the implicit conversion. Both
 * kinds let SetStatus override the wrapped status on the same instance.
 */
using System;

using System.Runtime.CompilerServices;

namespace Evmedex
{
    /// <summary>
    /// 接口返回对象
    /// </summary>
    abstract class ResponseResult
    {
        public static ResponseResult<T> From<TS, T>(AmicableResult<TS> aresult, Func<TS, T> converter)
        {
            // A successful null result yields default(T) without calling the converter, and a
            // failure is passed on through AmicableResult<T>.Failure.
            if (aresult.IsSuccess)
            {
                if (aresult.Result == null)
                {
                    return AmicableResult<T>.From(default(T));
                }
                else
                {
                    return AmicableResult<T>.From(converter(aresult.Result));
                }
            }
            else
            {
                return AmicableResult<T>.Failure<TS>(aresult);
            }
        }

        public static ResponseResult From(AmicableResult result)
        {
            return new EmptyResponseResult(result);
        }

        public abstract bool TryPayload<TR>(out TR payload);

        public abstract bool IsSuccessful();

        public abstract ResponseResult SetStatus(int status);

        public abstract int Status { get; }
        public abstract string Msg { get; }
    }

    class EmptyResponseResult : ResponseResult
    {
        private readonly AmicableResult _Result;
        private int? _StatusUpdated;

        public EmptyResponseResult(AmicableResult result)
        {
            _Result = result;
            _StatusUpdated = null;
        }

        /// <summary>
        /// A status set through SetStatus takes precedence; until one is set, the wrapped result's
        /// status is reported.
        /// </summary>
        public override int Status => _StatusUpdated ?? _Result.Status;

        /// <summary>
        /// Null when the wrapped result has no exception.
        /// </summary>
        public override string Msg => _Result.Exception?.Message;

        public override bool IsSuccessful()
        {
            return _Result.IsSuccess;
        }

        public override ResponseResult SetStatus(int status)
        {
            // Changes this instance rather than a copy and returns it, so calls can be chained.
            _StatusUpdated = status;
            return this;
        }

        public override bool TryPayload<TR>(out TR payload)
        {
            // Always returns false and sets the payload to default(TR).
            payload = default;
            return false;
        }
    }
    /// <summary>
    /// 接口返回对象。
    /// </summary>
    sealed partial class ResponseResult<T> : ResponseResult
    {
        private readonly AmicableResult<T> _Result;
        private int? _StatusUpdated;

        public ResponseResult(AmicableResult<T> result)
        {
            _Result = result;
            _StatusUpdated = null;
        }

        public override int Status => _StatusUpdated ?? _Result.Status;

        public override string Msg => _Result.Exception?.Message;

        /// <summary>
        /// The wrapped result's value, which From sets to default(T) when a successful source
        /// result was null.
        /// </summary>
        public T Data => _Result.Result;

        public override bool IsSuccessful()
        {
            return _Result.IsSuccess;
        }

        public override ResponseResult SetStatus(int status)
        {
            _StatusUpdated = status;
            return this;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator ResponseResult<T>(AmicableResult<T> result)
        {
            return new ResponseResult<T>(result);
        }
    }
}

/*
 * Defines an exception that wraps a message and an inner exception, and a result type that pairs
 * an integer status with an optional exception. Status 0 means success, negative values mean
 * failure and 2 means cancelled. The factory methods choose the status and build the exception,
 * Combine joins two results, and the From methods hand off to the generic result types.
 */
namespace Evmedex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public sealed class GeneralException : Exception
    {
        public GeneralException( string message, Exception innerException ) : base( message, innerException ) { }
    }

    public class AmicableResult
    {
        /// <summary>
        /// Collapses the list: a single exception is kept as it is, none gives null, and two or
        /// more are wrapped in an AggregateException. The sequence is enumerated once by Count and
        /// again by First or by AggregateException.
        /// </summary>
        protected AmicableResult( int status, IEnumerable<Exception> exceptions )
        {
            this.Status = status;
            switch( exceptions.Count() )
            {
                case 1:
                    this.Exception = exceptions.First();
                    break;
                case 0:
                    this.Exception = null;
                    break;
                default:
                    this.Exception = new AggregateException( exceptions );
                    break;
            }
        }

        protected AmicableResult( int status, Exception exception )
        {
            this.Status = status;
            this.Exception = exception;
        }

        public virtual object GetResult() { return null; }

        public virtual int GetStatus() { return this.Status; }

        protected int Status { get; }

        public bool IsSuccess => this.Status == 0;

        /// <summary>
        /// Only 0 counts as success and only 2 counts as cancelled, so any negative status counts
        /// as faulted.
        /// </summary>
        public bool IsFaulted => this.Status < 0;

        public bool IsCancelled => this.Status == 2;

        public Exception Exception { get; }

        /// <summary>
        /// When one side succeeded, the other side is returned as it is. When neither succeeded,
        /// cancelled results included, the result has status -1 and carries the non-null exceptions
        /// of both, so both codes are dropped. Example: Failure(5) combined with Cancel() gives
        /// status -1.
        /// </summary>
        public AmicableResult Combine( AmicableResult source )
        {
            if( this.IsSuccess ) return source;
            if( source.IsSuccess ) return this;
            return new AmicableResult( -1, new[] { this.Exception, source.Exception }.Where( e => e != null ).ToArray() );
        }

        public static readonly AmicableResult Default = new AmicableResult( 0, (Exception) null );

        public static AmicableResult Succeed() => new AmicableResult( 0, (Exception) null );

        /// <summary>
        /// Builds a result with status 0 that still carries the given exception; IsSuccess stays
        /// true.
        /// </summary>
        public static AmicableResult Succeed( Exception exception ) => new AmicableResult( 0, exception );

        public static AmicableResult Failure() => new AmicableResult( -1, (Exception) null );

        /// <summary>
        /// Error codes are made negative so that IsFaulted holds: 0 becomes -1, 5 becomes -5, and
        /// -7 stays -7.
        /// </summary>
        public static AmicableResult Failure( int errorCode ) => new AmicableResult( errorCode == 0 ? -1 : errorCode > 0 ? -errorCode : errorCode, (Exception) null );

        public static AmicableResult Failure( Exception exception ) => new AmicableResult( -1, exception );

        public static AmicableResult Failure( string message ) => new AmicableResult( -1, new GeneralException( message, null ) );

        public static AmicableResult Failure( int errorCode, string message ) => new AmicableResult( errorCode == 0 ? -1 : errorCode > 0 ? -errorCode : errorCode, new GeneralException( message, null ) );

        public static AmicableResult Failure( string message, Exception exception ) => new AmicableResult( -1, new GeneralException( message, exception ) );

        public static AmicableResult Failure( int errorCode, string message, Exception exception ) => new AmicableResult( errorCode == 0 ? -1 : errorCode > 0 ? -errorCode : errorCode, new GeneralException( message, exception ) );

        public static AmicableResult Cancel() => new AmicableResult( 2, (Exception) null );

        /// <summary>
        /// Records the cancellation as a TaskCanceledException with status 2.
        /// </summary>
        public static AmicableResult Cancel( string message ) => new AmicableResult( 2, new TaskCanceledException( message ) );

        public static AmicableResult<T> From<T>( T result ) => AmicableResult<T>.From( result );

        /// <summary>
        /// On success the converter maps the payload. Otherwise the converter is not called, and
        /// the failure is passed to AmicableResult&lt;T&gt;.Failure.
        /// </summary>
        public static AmicableResult<T> From<TS, T>( AmicableResult<TS> result, Func<TS, T> converter ) => result.IsSuccess ? AmicableResult<T>.From( converter.Invoke( result.Result ) ) : AmicableResult<T>.Failure<TS>( result );

        public static AmicableResult<THeader, TBody> From<THeader, TBody>( THeader head, TBody body ) => AmicableResult<THeader, TBody>.From( head, body );

        public static AmicableResult<THeader, TBody, TFooter> From<THeader, TBody, TFooter>( THeader head, TBody body, TFooter footer ) => AmicableResult<THeader, TBody, TFooter>.From( head, body, footer );
    }
}

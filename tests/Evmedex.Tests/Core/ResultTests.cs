/*
 * Tests the result types. AmicableResult and AsyncResult map a success through a function and
 * carry a failure or cancellation to another type, Failure normalises error codes and exceptions,
 * and ServiceResult.Combine merges several outcomes.
 */
namespace Evmedex.Tests.Core;

public class ResultTests
{
    [Fact]
    public void AmicableResult_ConvertsASuccess_AndCarriesAFailureOver()
    {
        // On success the converter maps the value, here text to 42.
        var ok = AmicableResult.From<string, int>(AmicableResult.From("42"), int.Parse);
        Assert.True(ok.IsSuccess);
        Assert.Equal(42, ok.Result);

        // A failure with code 404 passes through as status -404, with its message in Exception.
        var failed = AmicableResult.From<string, int>(AmicableResult<string>.Failure(404, "gone"), int.Parse);
        Assert.True(failed.IsFaulted);
        Assert.Equal(-404, failed.Status);
        Assert.Equal("gone", failed.Exception.Message);

        AmicableResult cancelled = AmicableResult<int>.Cancel();
        Assert.True(cancelled.IsCancelled);
        Assert.False(cancelled.IsSuccess);
        // Succeed given an exception does not count as a success.
        Assert.False(AmicableResult.Succeed(new Exception("warning")).IsSuccess);
    }

    /// <summary>
    /// Zero becomes -1, a positive code is negated, and a negative code is kept.
    /// </summary>
    [Theory]
    [InlineData(0, -1)]
    [InlineData(404, -404)]
    [InlineData(-7, -7)]
    public void Failure_ForcesErrorCodesNegative(int errorCode, int status)
    {
        Assert.Equal(status, AmicableResult.Failure(errorCode).Status);
        Assert.Equal(status, AmicableResult.Failure<int>(errorCode, "x").Status);
        Assert.True(AsyncResult.Failure(errorCode, "x").IsFaulted);
        Assert.True(AsyncResult<int>.Failure(errorCode, "x").IsFaulted);
    }

    [Fact]
    public void Failure_DropsNullExceptions_AndWrapsSeveral()
    {
        var one = new InvalidOperationException();
        // Null entries are dropped, and the one exception left is used as it is.
        Assert.Same(one, AmicableResult.Failure(new Exception[] { null!, one }).Exception);
        // Two or more exceptions are wrapped in an AggregateException.
        Assert.IsType<AggregateException>(AmicableResult<int>.Failure(new[] { one, new Exception() }).Exception);
    }

    [Fact]
    public void AsyncResult_ConvertsAndReportsItsState()
    {
        var converted = AsyncResult.From<int, string>(AsyncResult.From(7), i => i.ToString());
        Assert.True(converted.IsSuccess);
        Assert.Equal("7", converted.Result);
        Assert.True(AsyncResult.Cancel("stop").IsCancelled);
        Assert.True(AsyncResult.Cancel("stop").As<int>().IsCancelled);
        // As keeps the failure: the message goes on the outer exception and the IOException
        // becomes its inner one.
        var typed = AsyncResult.Failure("bad", new IOException()).As<int>();
        Assert.True(typed.IsFaulted);
        Assert.Equal("bad", typed.Exception.Message);
        Assert.IsType<IOException>(typed.Exception.InnerException);
    }

    [Fact]
    public void ServiceResult_Combine_FailsIfAnyFails_AndJoinsMessages_AndValidatingResultNamesItsKind()
    {
        var combined = ServiceResult.Combine(ServiceResult.Succeed("a"), ServiceResult.Fail("ctx", "b"), ServiceResult.Succeed(""));
        Assert.False(combined.Success);
        // One failed part fails the whole. Each message is followed by a newline, and the empty
        // one adds nothing.
        Assert.Equal("a" + Environment.NewLine + "b" + Environment.NewLine, combined.Message);
        // With no results, Combine returns the shared Default instance.
        Assert.Same(ServiceResult.Default, ServiceResult.Combine());
        // Warning text is prefixed with a bracketed label for its kind.
        Assert.Equal("【警告】low", ValidatingResult.Warning("low").ToString());
    }
}

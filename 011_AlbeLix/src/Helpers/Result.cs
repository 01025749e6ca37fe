using System;

namespace AlbeLix.Helpers;

/// <summary>
/// Represents the outcome of an operation that can either succeed or fail.
/// </summary>
/// <remarks>Use this class to return either a successful result with a value or an error result, along with error
/// information, from operations that might fail. This approach can help avoid using exceptions for control flow and can
/// make error handling more explicit in method signatures.
/// </remarks>
/// <typeparam name="TSuccess">The type of the successful value returned by the operation.</typeparam>
/// <typeparam name="TError">The type used to describe an error if the operation fails.</typeparam>
public abstract class Result<TSuccess, TError>
{
    /// <summary>
    /// The private constructor means Success and Error, which are nested, are the only possible
    /// subtypes.
    /// </summary>
    private Result()
    {
    }

    /// <summary>
    /// Represent a successful result.
    /// </summary>
    /// <remarks>
    /// Do not instantiate directly using the constructor. Use <see cref="ResultExtensions.ToResult{TSuccess,TError}(TSuccess)"/> to create a successful result.
    /// </remarks>
    public sealed class Success : Result<TSuccess, TError>
    {
        public TSuccess Value { get; }
        /// <summary>
        /// Value may be null; nothing here checks it.
        /// </summary>
        public Success( TSuccess value ) => Value = value;
    }

    /// <summary>
    /// Represent a failed result.
    /// </summary>
    /// <remarks>
    /// Do not instantiate directly using the constructor. Use <see cref="ResultExtensions.ToResult{TSuccess,TError}(TError)"/> to create a failed result.
    /// </remarks>
    public sealed class Error : Result<TSuccess, TError>
    {
        public TError Value { get; }
        public Error( TError value ) => Value = value;
    }
}
    
/// <summary>
/// Provides extension methods to facilitate working with <see cref="Result{TSuccess,TError}"/> objects.
/// </summary>
public static class ResultExtensions
{
    public static Result<TSuccess, TError> ToResult<TSuccess, TError>( this TSuccess success ) =>
        new Result<TSuccess, TError>.Success( success );

    /// <summary>
    /// If TSuccess and TError are the same type, these two overloads are ambiguous, so the type
    /// arguments must be written out.
    /// </summary>
    public static Result<TSuccess, TError> ToResult<TSuccess,TError>( this TError error ) =>
        new Result<TSuccess,TError>.Error( error );

    public static TResult Match<TSuccess, TError, TResult>(
        this Result<TSuccess, TError> result,
        Func<TSuccess, TResult> onSuccess,
        Func<TError, TResult> onError )
    {
        if( result is Result<TSuccess,TError>.Success success )
            return onSuccess( success.Value );

        if( result is Result<TSuccess,TError>.Error error )
            return onError( error.Value );

        // This can only be reached with a null result, since no other subtype can exist.
        throw new InvalidOperationException();
    }

    public static void Match<TSuccess, TError>(
        this Result<TSuccess, TError> result,
        Action<TSuccess> onSuccess,
        Action<TError> onError )
    {
        // A null result throws InvalidOperationException instead of a NullReferenceException.
        if( result is Result<TSuccess,TError>.Success success )
            onSuccess( success.Value );
        else if( result is Result<TSuccess,TError>.Error error )
            onError( error.Value );
        else
            throw new InvalidOperationException();
    }
}

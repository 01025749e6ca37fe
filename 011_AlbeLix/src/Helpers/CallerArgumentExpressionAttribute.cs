namespace System.Runtime.CompilerServices
{
    /// <summary>
    ///     Lets the compiler pass the caller's argument expression (not part of .NET Framework 4.8).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class CallerArgumentExpressionAttribute : Attribute
    {
        public CallerArgumentExpressionAttribute(string parameterName) => ParameterName = parameterName;

        public string ParameterName { get; }
    }
}

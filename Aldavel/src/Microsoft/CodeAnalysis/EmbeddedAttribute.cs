namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the specified symbol was synthesized by the compiler.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}

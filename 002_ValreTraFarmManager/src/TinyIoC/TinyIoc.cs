/*
 * Options for what resolution does when a named or unregistered type cannot be resolved.
 */
using System.Linq.Expressions;


namespace TinyIoC
{
    public enum NamedResolutionFailureActions
    {
        AttemptUnnamedResolution = 0,
        Fail = 1,
    }

    public enum UnregisteredResolutionActions
    {
        AttemptResolve = 0,
        Fail = 1,
        GenericsOnly = 2,
    }
}

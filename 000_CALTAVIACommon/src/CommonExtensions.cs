using System;
using System.Collections.Generic;
using CALTAVIA.Common;

/// <summary>
/// Extension shorthands shared by every part; in the global namespace so that no using directive
/// is needed.
/// </summary>
public static class CommonExtensions
{
    /// <summary>
    /// A value type is never null.
    /// </summary>
    public static bool IsNull<T>(this T self)
    {
        return self == null;
    }

    public static bool IsNotNull<T>(this T self)
    {
        return self != null;
    }

    /// <summary>
    /// Not null and holding at least one item.
    /// </summary>
    public static bool IsNotBlank<T>(this IList<T> self)
    {
        return self != null && self.Count > 0;
    }

    public static Stream<T> Stream<T>(this IList<T> self)
    {
        return new Stream<T>(self);
    }

    /// <summary>
    /// Logs the exception to standard error, with the type name of the caller.
    /// </summary>
    public static void Error(this object self, Exception e)
    {
        Console.Error.WriteLine("[" + self.GetType().Name + "] " + e);
    }
}

/*
 * Picks enum values: either a uniformly random member, or the member after a given one, wrapping
 * from the last back to the first.
 */
using System;

public static class EnumUtils
{
    private static Random random = new Random();

    public static T RandomEnum<T>()
    {
        var values = Enum.GetValues(typeof(T));
        return (T)values.GetValue(random.Next(0, values.Length));
    }

    public static T NextEnum<T>(T e)
    {
        var values = Enum.GetValues(typeof(T));
        return (T)values.GetValue((Array.IndexOf(values, e) + 1) % values.Length);
    }
}

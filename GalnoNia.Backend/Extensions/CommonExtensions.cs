namespace GalnoNia.Backend.Extensions;

public static class CommonExtensions
{
    /// <summary>
    /// Shuffles the array in place (Fisher-Yates).
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        for (var i = array.Length - 1; i > 0; i--)
        {
            var j = Random.Shared.Next(i + 1);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }

    /// <summary>
    /// "AppId" gives "appId"; null and "" come back as they are.
    /// </summary>
    public static string FirstCharToLowerCase(this string value)
    {
        if (string.IsNullOrEmpty(value) || char.IsLower(value[0]))
            return value;

        return char.ToLowerInvariant(value[0]) + value[1..];
    }
}

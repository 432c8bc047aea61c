/*
 * Builds name + number + description, adding the number only when count exceeds 1, then advances
 * count; count 1 gives name+description, and the next call gives name2+description.
 */
using Devart.Shell;

internal static class UniqueNameGenerator
{
    public static string MakeUniqueName(string name, ref int count, string description)
    {
        string result = string.Empty;
        string number = string.Empty;

        if (count > 1)
            number = count.ToString();

        result = name + number + description;

        count++;
        return result;
    }
}

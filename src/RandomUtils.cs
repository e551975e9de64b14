using System.Text;

public static class RandomUtils
{
    /// <summary>
    /// A string of the given length drawn from the given characters, e.g. a new seed.
    /// </summary>
    public static string Random(string _chars, int _length)
    {
        StringBuilder result = new StringBuilder(_length);
        for (int i = 0; i < _length; i++)
        {
            result.Append(_chars[UnityEngine.Random.Range(0, _chars.Length)]);
        }
        return result.ToString();
    }

    /// <summary>
    /// The same number for the same text on every run, so a seed gives the same floor each time it
    /// is typed in; string.GetHashCode changes from one run to the next.
    /// </summary>
    public static int StableHashCode(this string _text)
    {
        int hash = 17;
        for (int i = 0; i < _text.Length; i++)
        {
            hash = unchecked(hash * 31 + _text[i]);
        }
        return hash;
    }
}

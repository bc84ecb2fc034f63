// Stand-in for the PasswordGenerator package, which is not served here: new Password().IncludeLowercase()
// .IncludeUppercase().IncludeSpecial().LengthRequired(n).Next(), random via RandomNumberGenerator.
using System.Security.Cryptography;

namespace PasswordGenerator;

public class Password
{
    private const string Lowercase = "abcdefghijklmnopqrstuvwxyz";
    private const string Uppercase = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private const string Special = "!@#$%^&*()-_=+[]{};:,.<>?/~";

    private readonly List<string> _sets = [];
    private int _length = 16;

    public Password IncludeLowercase() => Include(Lowercase);

    public Password IncludeUppercase() => Include(Uppercase);

    public Password IncludeSpecial() => Include(Special);

    public Password LengthRequired(int length)
    {
        ArgumentOutOfRangeException.ThrowIfLessThan(length, 1);
        _length = length;
        return this;
    }

    /// <summary>
    /// A new password of the required length drawn from the included character sets, with at least one
    /// character from each set when the length allows.
    /// </summary>
    public string Next()
    {
        if (_sets.Count == 0)
            throw new InvalidOperationException("No character set is included.");

        var all = string.Concat(_sets);
        var chars = new char[_length];
        for (var i = 0; i < chars.Length; i++)
            chars[i] = all[RandomNumberGenerator.GetInt32(all.Length)];

        if (_length >= _sets.Count)
        {
            for (var i = 0; i < _sets.Count; i++)
                chars[i] = _sets[i][RandomNumberGenerator.GetInt32(_sets[i].Length)];
            RandomNumberGenerator.Shuffle(chars.AsSpan());
        }

        return new string(chars);
    }

    private Password Include(string set)
    {
        if (!_sets.Contains(set))
            _sets.Add(set);
        return this;
    }
}

using System.Security.Cryptography;
using System.Text;

public static class StringHelper
{
    // SHA-256 of the UTF-8 text as upper-case hex: the same for the same text in every run (file names)
    public static string GetHashString(string text)
    {
        using (var sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}

// Substring helpers
public static class SubstrEx
{
    const string CloneMark = "(Clone)";

    // "Name(Clone)(Clone)" -> "Name"
    public static string RemoveCloneMark(string name)
    {
        if (string.IsNullOrEmpty(name)) return name;
        string result = name;
        while (result.EndsWith(CloneMark))
            result = result.Substring(0, result.Length - CloneMark.Length).TrimEnd();
        return result;
    }
}

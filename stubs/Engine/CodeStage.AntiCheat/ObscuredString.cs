// Stand-in for the Anti-Cheat Toolkit's ObscuredString (CodeStage.AntiCheat.ObscuredTypes): only its static
// EncryptDecrypt, a plain xor of each char with one fixed key char, so applying it twice gives the text back.
using System.Text;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public sealed class ObscuredString
    {
        // Only the low 7 bits are set: ASCII stays ASCII and surrogate halves stay surrogate halves of the same kind.
        const char Key = 'K';

        ObscuredString() { }

        public static string EncryptDecrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                sb.Append((char)(c ^ Key));
            }
            return sb.ToString();
        }
    }
}

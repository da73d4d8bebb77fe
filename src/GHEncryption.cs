using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The Encryption class.
/// This class is a little weird in that it is supposed to emulate the ColdFusion encrytion and decrytption methods.
/// The decryption may not work on keys made from the server.
/// </summary>
public class GHEncryption : MonoBehaviour
{
    /// <summary>
    /// The encryption key.
    /// </summary>
    private static int[] encryptionKey = {1, 2, 3, 4, 5, 6, 7, 8, 9};

    /// <summary>
    /// Simples the encrypt.
    /// </summary>
    /// <returns>The encrypt.</returns>
    /// <param name="iInput">The input string.</param>
    public static string SimpleEncrypt(string iInput)
    {
        // A null input throws here; an empty input returns an empty string.
        char[] arrInput = iInput.ToCharArray();
        int intArrayLength = encryptionKey.Length;
        StringBuilder strBuilder = new StringBuilder();
        for (int index = 0; index < arrInput.Length; index++)
        {
            // Each character is shifted by the key entry at index modulo the key length. With a
            // 9-entry key, index 10 uses key[1]. The char cast wraps modulo 65536, and decryption
            // subtracts with the same wrap, so a round trip restores the input.
            strBuilder.Append((char) (arrInput[index] + encryptionKey[index%intArrayLength]));
        }

        return strBuilder.ToString();
    }

    /// <summary>
    /// Simples the decrypt.
    /// </summary>
    /// <returns>The decrypt.</returns>
    /// <param name="iInput">The input.</param>
    public static string SimpleDecrypt(string iInput)
    {
        char[] arrInput = iInput.ToCharArray();
        int intArrayLength = encryptionKey.Length;
        StringBuilder strBuilder = new StringBuilder();
        for (int index = 0; index < arrInput.Length; index++)
        {
            // Only text encrypted from index 0 decrypts correctly, because the key position comes
            // from each character's place in this string. A substring that starts mid-key comes
            // out shifted wrongly.
            strBuilder.Append((char) (arrInput[index] - encryptionKey[index%intArrayLength]));
        }

        var result = strBuilder.ToString();
        return result;
    }

    /// <summary>
    /// Md5sum the specified input. Really not secure, use for regular general functions only.
    /// </summary>
    /// <param name="strToEncrypt">Input.</param>
    public static string Md5Sum(string strToEncrypt)
    {
        HashAlgorithm md5 = MD5.Create();
        UTF8Encoding ue = new UTF8Encoding();
        // The bytes hashed are the UTF-8 encoding, so the result matches MD5 over the same text in
        // UTF-8 elsewhere.
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hashed bytes back to a string (base 16)
        StringBuilder strBuilder = new StringBuilder();

        foreach (var b in hashBytes)
        {
            // "x2" gives two lowercase hex digits per byte with a leading zero, so the result is
            // always 32 characters.
            strBuilder.Append(b.ToString("x2"));
        }

        return strBuilder.ToString();
    }
}

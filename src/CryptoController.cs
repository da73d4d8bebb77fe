/*
 * Encrypts text to bytes and decrypts it back with AES under one fixed key, and turns text into a
 * hex SHA-256 hash. DecryptFromBytes expects exactly the layout EncryptToBytes writes: the random
 * IV first, then the ciphertext.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Encrypts the save files with AES (a new IV in front of each file) and hashes save strings for
/// the integrity check.
/// </summary>
public class CryptoController : Singleton<CryptoController>
{
	/// <summary>
	/// Aes accepts only a 16, 24 or 32 byte key, so this text must keep its UTF-8 length at one of
	/// those.
	/// </summary>
	static readonly byte[] KEY = Encoding.UTF8.GetBytes("idle-tapper-save-file-aes-key-32");

	public byte[] EncryptToBytes(string text)
	{
		using (Aes aes = Aes.Create()) {
			aes.Key = KEY;
			aes.GenerateIV();
			using (MemoryStream stream = new MemoryStream()) {
				stream.Write(aes.IV, 0, aes.IV.Length);
				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				stream.Write(cipher, 0, cipher.Length);
				return stream.ToArray();
			}
		}
	}

	public string DecryptFromBytes(byte[] bytes)
	{
		using (Aes aes = Aes.Create()) {
			aes.Key = KEY;
			// BlockSize is in bits, so 128 gives the 16-byte IV that EncryptToBytes wrote in
			// front; fewer input bytes make Array.Copy throw.
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy(bytes, iv, iv.Length);
			aes.IV = iv;
			byte[] plain = aes.CreateDecryptor().TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length);
			return Encoding.UTF8.GetString(plain);
		}
	}

	public static string HashSHA256(string text)
	{
		using (SHA256 sha = SHA256.Create()) {
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder hex = new StringBuilder();
			// "x2" writes two lowercase hex digits per byte, so the 32-byte hash always becomes 64
			// characters.
			foreach (byte b in hash) hex.Append(b.ToString("x2"));
			return hex.ToString();
		}
	}
}

/*
 * Scrambles text by Base64-encoding its UTF-8 bytes and shifting each character by an offset that
 * depends on its position, modulo 128.
 */
using System.Text;
using UnityEngine;

namespace End
{
    public class Crypto
	{
		private const int AlphabetSize = 128;

		private const string
			TestValueToEncrypt = "Please encrypt me",
			TestValueEncrypted = "[Z\u0018\u0019\u0013\u001F\"M7B^\n{b\u0006~9+Adlnyn";

		public static string Encrypt (string stringToEncrypt)
		{
			byte[] messageBytes = UTF8Encoding.UTF8.GetBytes (stringToEncrypt);
			string messageB64 = System.Convert.ToBase64String (messageBytes);
			char[] b64Letters = messageB64.ToCharArray ();
			int B64Length = b64Letters.Length;
			StringBuilder encryptedMessage = new StringBuilder (B64Length);
			for (int i = 0; i < B64Length; i++) {
				// At index 0, 'A' (65) becomes 71, which is 'G'; at index 10, 'z' (122) becomes
				// (122 + 130 + 6) % 128 = 2.
				char b64Letter = (char)((b64Letters [i] + i * 13 + 6) % AlphabetSize);
				encryptedMessage.Append (b64Letter);
			}
			return encryptedMessage.ToString ();
		}

		public static void TestEncryption ()
		{
			string encrypted = Encrypt (TestValueToEncrypt);
			// Logs whether encrypting the fixed sample gives the stored expected output.
			UnityEngine.Debug.LogError ("Crypto encrypt ? " + TestValueEncrypted.Equals (encrypted));
		}
	}
}

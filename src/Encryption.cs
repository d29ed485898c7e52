/*
 * Encrypts and decrypts strings with a Feistel-style network keyed by a password. Encrypt and
 * Decrypt reject a password of six or fewer characters and a null or empty text, with the message
 * language read from a static field set through CurrentLanguage. Each character of the extended
 * password drives one round, in which one half passes through Manipulation and is XORed with the
 * other half. Decrypt runs the rounds in reverse order to undo Encrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace OBSABEX
{
	public enum Language
	{
		English,
		German
	};

	public class Encryption
	{
		/// <summary>
		/// Holds English, the first enum member, until CurrentLanguage is set; any other value
		/// selects the German messages.
		/// </summary>
		private static Language currentLanguage;

		public static string Encrypt(string plainText, string password)
		{
			if(password.Length <= 6)
			{
				if(currentLanguage == Language.English)
				{
					throw new CryptographicException("The password is too short. At least seven characters.");
				}
				else
				{
					throw new CryptographicException("Das eingegebene Passwort ist zu kurz. Mindestens sieben Zeichen.");
				}
			}

			// Prepending the Base64 MD5 hash adds 24 characters to the key, so a 7-character
			// password gives 31 rounds.
			password = GetMD5Hash(password) + password;

			if(plainText == null || plainText.Length == 0)
			{
				if(currentLanguage == Language.English)
				{
					throw new CryptographicException("The character string has got an invalid lenght.");
				}
				else
				{
					throw new CryptographicException("Die Zeichenfolge hat eine ungültige Länge.");
				}
			}

			byte[] unicodeText = System.Text.Encoding.UTF8.GetBytes(plainText);
			plainText = System.Text.Encoding.UTF8.GetString(unicodeText);

			// A trailing NUL gives two equal halves, so "abc" becomes "ab" and "c\0"; Decrypt
			// trims trailing NULs at the end.
			if(plainText.Length % 2 != 0)
			{
				plainText += '\0';
			}

			char[] leftHalf = plainText.Substring(0, plainText.Length / 2).ToCharArray();
			char[] rightHalf = plainText.Substring(plainText.Length / 2).ToCharArray();
			char[] rightHalfCopy, manipulationResult;
			char[] passwordCharacter = password.ToCharArray();

			for(int letter = 0; letter < passwordCharacter.Length; letter++)
			{
				// The copy is taken before Manipulation rewrites rightHalf in place, and it
				// becomes the next left half.
				rightHalfCopy = (char[])rightHalf.Clone();
				manipulationResult = Manipulation(rightHalf, passwordCharacter[letter], plainText.Length);

				for(int index = 0; index < manipulationResult.Length; index++)
				{
					rightHalf[index] =
						(char) (Convert.ToInt32(manipulationResult[index]) ^
								Convert.ToInt32(leftHalf[index]));
				}
				leftHalf = (char[])rightHalfCopy.Clone();
			}

			string cipher = new string(leftHalf) + new string(rightHalf);
			byte[] unicodeCipherText = Encoding.UTF7.GetBytes(cipher);
			cipher = Encoding.UTF8.GetString(unicodeCipherText);
			return cipher;
		}

		public static string Decrypt(string chiffre, string password)
		{
			if(password.Length <= 6)
			{
				if(currentLanguage == Language.English)
				{
					throw new CryptographicException("The password is too short. At least seven characters.");
				}
				else
				{
					throw new CryptographicException("Das eingegebene Passwort ist zu kurz. Mindestens sieben Zeichen.");
				}
			}

			password = GetMD5Hash(password) + password;
			
			if(chiffre == null || chiffre.Length == 0)
			{
				if(currentLanguage == Language.English)
				{
					throw new CryptographicException("The character string has got an invalid lenght.");
				}
				else
				{
					throw new CryptographicException("Die Zeichenfolge hat eine ungültige Länge.");
				}
			}

			byte[] unicodeCipherText = System.Text.Encoding.UTF8.GetBytes(chiffre);
			chiffre = System.Text.Encoding.UTF7.GetString(unicodeCipherText);

			char[] leftHalf = chiffre.Substring(0, chiffre.Length / 2).ToCharArray();
			char[] rightHalf = chiffre.Substring(chiffre.Length / 2).ToCharArray();
			char[] leftHalfCopy, manipulationResult;
			char[] passwordCharacter = password.ToCharArray();
			
			// Password characters are taken last to first, so the rounds are undone in the reverse
			// order of Encrypt.
			for(int letter = passwordCharacter.Length - 1 ; letter >= 0; letter--)
			{
				leftHalfCopy = (char[])leftHalf.Clone();
				// The left half plays the role Encrypt gives the right half, and chiffre.Length
				// must equal the padded length Encrypt passed for Manipulation to give the same
				// values.
				manipulationResult = Manipulation(leftHalf, passwordCharacter[letter], chiffre.Length);
				
				for(int index = 0; index < leftHalfCopy.Length; index++)
				{
					leftHalf[index] =
						(char) (Convert.ToInt32(manipulationResult[index]) ^
								Convert.ToInt32(rightHalf[index]));
				}
				rightHalf = (char[]) leftHalfCopy.Clone();
			}

			string plainText = new string(leftHalf) + new string(rightHalf);
			byte[] unicodePlainText = Encoding.UTF7.GetBytes(plainText);
			plainText = Encoding.UTF7.GetString(unicodePlainText, 0, unicodePlainText.Length).TrimEnd('\0');
			return plainText;
		}

		/// <summary>
		/// Rewrites the given array in place and returns that same array, so the caller's array
		/// changes too.
		/// </summary>
		private static char[] Manipulation(char[] plainText, char passwordCharacter, int length)
		{
			for(int index = 0; index < plainText.Length; index++)
			{
				// The product with index is reduced mod length before the XOR with
				// passwordCharacter*length, then multiplied by both; the char cast keeps the low
				// 16 bits. At index 0 with 'a' (97) and length 4, the result is 0 ^ 388 = 388,
				// then 388*388 = 150544, which is stored as 19472.
				plainText[index] = (char) ((Convert.ToInt32(plainText[index])*index)%length ^
				                           Convert.ToInt32(passwordCharacter)*length);
				plainText[index] = (char) (Convert.ToInt32(plainText[index])
				                           *Convert.ToInt32(passwordCharacter)*length);

			}

			return plainText;
		}

		private static string GetMD5Hash(string TextToHash)
		{
			using HashAlgorithm myHashAlgorithm = new MD5CryptoServiceProvider();
			byte[] toBytes = System.Text.Encoding.Default.GetBytes(TextToHash);
			byte[] hashedBytes = myHashAlgorithm.ComputeHash(toBytes);
			return Convert.ToBase64String(hashedBytes);
		}

		/// <summary>
		/// There is no getter; because the field is static, a new value applies to every later
		/// Encrypt and Decrypt call.
		/// </summary>
		public static Language CurrentLanguage
		{
			set { currentLanguage = value; }
		}
	}
}

/*
 * Tests Encryption through its public calls with xUnit: round trips of ASCII and non-ASCII text,
 * an ASCII-only cipher, a wrong password not yielding the text, and the error messages in both
 * languages. CurrentLanguage is static state shared by all tests.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using OBSABEX;
using Xunit;

namespace Security.Tests
{
	public class EncryptionTests : IDisposable
	{
		public void Dispose()
		{
			// xUnit creates and disposes an instance for each test, so this reset keeps German
			// from leaking into the English test.
			Encryption.CurrentLanguage = Language.English;
		}

		[Theory]
		[InlineData("Hello World")]
		[InlineData("Hello World!")]
		[InlineData("Grüße für 5 €, ä ß")]
		public void DecryptGivesBackTheTextOnlyWithTheSamePassword(string text)
		{
			string cipher = Encryption.Encrypt(text, "geheim123");

			Assert.NotEqual(text, cipher);
			// Every cipher character must be below 128, even for the umlaut and euro input.
			Assert.True(cipher.All(character => character < 128));
			Assert.Equal(text, Encryption.Decrypt(cipher, "geheim123"));
			// For this to pass, decrypting with another password must return a different string
			// rather than throw.
			Assert.NotEqual(text, Encryption.Decrypt(cipher, "anderes456"));
		}

		[Fact]
		public void ShortPasswordAndEmptyTextAreRefusedInEnglish()
		{
			AssertErrors("The password is too short. At least seven characters.",
			             "The character string has got an invalid lenght.");
		}

		[Fact]
		public void ErrorsAreInGermanAfterChoosingGerman()
		{
			Encryption.CurrentLanguage = Language.German;

			AssertErrors("Das eingegebene Passwort ist zu kurz. Mindestens sieben Zeichen.",
			             "Die Zeichenfolge hat eine ungültige Länge.");
		}

		/// <summary>
		/// The expected messages are passed in, so both language tests share one body.
		/// </summary>
		private static void AssertErrors(string shortPassword, string invalidLength)
		{
			Assert.Equal(shortPassword, Assert.Throws<CryptographicException>(() => Encryption.Encrypt("text", "123456")).Message);
			Assert.Equal(shortPassword, Assert.Throws<CryptographicException>(() => Encryption.Decrypt("text", "123456")).Message);
			// Six characters are refused and seven accepted, which puts the minimum at exactly
			// seven.
			Assert.NotEmpty(Encryption.Encrypt("text", "1234567"));
			// Empty and null text give the same message from both methods.
			Assert.Equal(invalidLength, Assert.Throws<CryptographicException>(() => Encryption.Encrypt("", "geheim123")).Message);
			Assert.Equal(invalidLength, Assert.Throws<CryptographicException>(() => Encryption.Encrypt(null, "geheim123")).Message);
			Assert.Equal(invalidLength, Assert.Throws<CryptographicException>(() => Encryption.Decrypt("", "geheim123")).Message);
			Assert.Equal(invalidLength, Assert.Throws<CryptographicException>(() => Encryption.Decrypt(null, "geheim123")).Message);
		}
	}
}

/*
 * Encrypts the first argument with the password in the second, prints the cipher, then prints the
 * text decrypted from it. An optional third argument sets the message language. Exit codes are 2
 * for usage, 1 for a CryptographicException, 0 otherwise.
 */
using System;
using System.Security.Cryptography;
using OBSABEX;

namespace Example
{
	public class Program
	{
		public static int Main(string[] args)
		{
			if(args.Length < 2)
			{
				Console.Error.WriteLine("Usage: dotnet run --project example -- TEXT PASSWORD [English|German]");
				return 2;
			}

			if(args.Length > 2)
			{
				// Parsing ignores case, so "german" also selects German.
				Encryption.CurrentLanguage = Enum.Parse<Language>(args[2], true);
			}

			try
			{
				string cipher = Encryption.Encrypt(args[0], args[1]);
				Console.WriteLine(cipher);
				Console.WriteLine(Encryption.Decrypt(cipher, args[1]));
			}
			catch(CryptographicException exception)
			{
				Console.WriteLine(exception.Message);
				return 1;
			}

			return 0;
		}
	}
}

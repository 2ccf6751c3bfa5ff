/*
 * Forwards hashing to an IMD5 built from the type passed to SetType. SetType must run before Hash,
 * and the type needs a public parameterless constructor.
 */
using System;
using ValreTra.FarmManager.Core.Security.Cryptography;

namespace ValreTra.FarmManager.Security.Cryptography
{
	public static class MD5
	{
		static IMD5 md5;
		
		public static void SetType(Type type)
		{
			md5 = Activator.CreateInstance(type) as IMD5;

			if(md5 == null)
				throw new Exception("type does not implement IMD5");
		}
	
		public static string Hash(string input)
		{
			return md5.Hash(input);
		}
	}
}

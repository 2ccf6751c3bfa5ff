using System;
using ValreTra.FarmManager.Core.Security.Cryptography;

namespace ValreTra.FarmManager.Security.Cryptography
{
	/// <summary>
	/// SHA256.
	/// </summary>
	public static class SHA256
	{
		/// <summary>
		/// The sha.
		/// </summary>
		static ISHA256 sha;
		
		/// <summary>
		/// Must run before ComputeHash, or sha is still null; a type that does not implement
		/// ISHA256 is rejected.
		/// </summary>
		public static void SetType(Type type)
		{
			sha = Activator.CreateInstance(type) as ISHA256;

			if(sha == null)
				throw new Exception("type does not implement ISHA256");
		}

		/// <summary>
		/// Computes the hash.
		/// </summary>
		/// <returns>The hash.</returns>
		/// <param name="s">The String to Hash</param>
		public static string ComputeHash (string s)
		{
			return sha.ComputeHash(s);
		}
	}
}

using System;

namespace ValreTra.FarmManager.Client
{
    public class MobileServerName
	{
		private readonly bool isSecure;
		
		public MobileServerName(string name, bool isSecure)
		{
			Url = BuildMobileServerName(name, isSecure);
			this.isSecure = isSecure;
		}

		public MobileServerName(string name)
			:this(name, false){}

		public string Url { get; private set; }

		public bool IsSecure
		{ 
			get { return isSecure; } 
		}

		private static string BuildMobileServerName(string name, bool isSecure)
		{
			// A null or empty name throws at construction.
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}

			return string.Format("{0}{1}{2}/services/", (isSecure ? "https" : "http"),
				"://", name);
		}
	}
}

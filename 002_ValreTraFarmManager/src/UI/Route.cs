/*
 * Pairs a URL pattern with its handler. It lazily caches two values derived from the pattern: a
 * regular expression and the ordered parameter names.
 */
using System;
using System.Text.RegularExpressions;

namespace ValreTra.FarmManager.UI
{
	public class Route
	{
        static readonly Regex paramsExp = new Regex(@"{(?<Name>\w+)}*");

		string[] parameterNames = null;
		string regExpPattern = null;

		public Route(string pattern, IRouteHandler handler)
		{
			this.Pattern = pattern;
			this.Handler = handler;
		}

		public string Pattern { get; private set; }
		public IRouteHandler Handler { get; private set; }

		public string GetRegExpPattern()
		{
			// For example "{module}/{controller}" becomes "(?<module>[-&\w\.
			// ]+)?/?(?<controller>[-&\w\. ]+)?". Every segment and slash is optional, and the
			// expression is unanchored.
			return regExpPattern ?? (regExpPattern = Pattern
			                        .Replace("/", "/?")
			                        .Replace("{", "(?<")
			                        .Replace("}", @">[-&\w\. ]+)?"));
		}

		public string[] GetParameterNames()
		{
			if (parameterNames == null)
			{
				var matches = paramsExp.Matches(Pattern);
				parameterNames = new string[matches.Count];
				int i = 0;

				foreach (Match match in matches)
				{
					parameterNames[i] = match.Groups["Name"].Value;
					i++;
				}
			}

			return parameterNames;
		}
	}
}

// Stand-in for I2 Localization (I2.Loc): terms read once from Resources/Localization/terms.txt, one `Category/Term=Text` a line.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static readonly Dictionary<string, string> s_terms = Load();

		static Dictionary<string, string> Load()
		{
			var terms = new Dictionary<string, string>();
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "terms.txt");
			if (!File.Exists(path))
				return terms;
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					terms[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
			return terms;
		}

		// A term the file lacks comes back as its own name.
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
			bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string text;
			// Every argument except Term is ignored in this stub, whereas I2 Localization uses
			// them to fix right-to-left text, apply parameters and choose a language other than
			// the current one.
			return Term != null && s_terms.TryGetValue(Term, out text) ? text : Term;
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
			bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			return GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
		}
	}
}

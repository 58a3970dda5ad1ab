// Stand-in for ArabicSupport's ArabicFixer: shapes Arabic letters into their joined presentation forms and orders the text for left-to-right display.
using System;
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		// Presentation forms (Unicode Arabic Presentation Forms-B, in order from U+FE80) of each
		// letter U+0621..U+064A: 1 isolated only, 2 isolated and final (joins to the right only),
		// 4 isolated, final, initial, medial (joins both ways), 0 not shaped.
		const string Counts = "122224242444442222444444440000004444444224";
		static readonly int[] bases = MakeBases();
		const char Tatweel = '\u0640', Lam = '\u0644';

		public static string Fix(string text)
		{
			return Fix(text, false, false);
		}

		public static string Fix(string text, bool showTashkeel, bool useHinduNumbers)
		{
			if (string.IsNullOrEmpty(text)) return text;
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				if (useHinduNumbers)
				{
					char[] a = line.ToCharArray();
					for (int k = 0; k < a.Length; k++) if (a[k] >= '0' && a[k] <= '9') a[k] = (char)(a[k] - '0' + 0x660);
					line = new string(a);
				}
				bool arabic = false;
				foreach (char c in line) arabic |= Count(c) > 0;
				lines[i] = arabic ? Order(Shape(line, showTashkeel)) : line;
			}
			return string.Join("\n", lines);
		}

		static int[] MakeBases()
		{
			int[] b = new int[Counts.Length];
			for (int i = 0, at = 0xFE80; i < b.Length; at += Counts[i] - '0', i++) b[i] = at;
			return b;
		}

		static int Count(char c) { return c >= '\u0621' && c <= '\u064A' ? Counts[c - 0x621] - '0' : 0; }
		static bool Dual(char c) { return Count(c) == 4 || c == Tatweel; }
		static bool Joining(char c) { return Count(c) >= 2 || c == Tatweel; }
		static bool Haraka(char c) { return c >= '\u064B' && c <= '\u0652' || c == '\u0670'; }
		static bool Arabic(char c) { return c >= '\u0600' && c <= '\u06FF' || c >= '\uFB50' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF'; }
		static bool Ltr(char c) { return char.IsDigit(c) || char.IsLetter(c) && !Arabic(c); }

		/// <summary>The nearest character before (step -1) or after (step 1) index i that is not a haraka.</summary>
		static char Near(string s, int i, int step)
		{
			for (i += step; i >= 0 && i < s.Length; i += step) if (!Haraka(s[i])) return s[i];
			return '\0';
		}

		/// <summary>Replaces each letter by its form for its neighbours; lam followed by alef becomes one ligature.</summary>
		static string Shape(string s, bool showTashkeel)
		{
			StringBuilder o = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				int n = Count(c);
				if (Haraka(c)) { if (showTashkeel) o.Append(c); continue; }
				if (n == 0) { o.Append(c); continue; }
				bool before = n > 1 && Dual(Near(s, i, -1));
				char next = Near(s, i, 1);
				int lamAlef = "\u0622\u0623\u0625\u0627".IndexOf(next);
				if (c == Lam && lamAlef >= 0)
				{
					o.Append((char)(0xFEF5 + lamAlef * 2 + (before ? 1 : 0)));
					while (s[++i] != next) { }
					continue;
				}
				bool after = n == 4 && Joining(next);
				o.Append((char)(bases[c - 0x621] + (before ? (after ? 3 : 1) : (after ? 2 : 0))));
			}
			return o.ToString();
		}

		/// <summary>Reverses the line, keeping harakat after their letters and runs of Latin letters and digits in reading order.</summary>
		static string Order(string s)
		{
			List<string> parts = new List<string>();
			foreach (char c in s)
			{
				if (Haraka(c) && parts.Count > 0) parts[parts.Count - 1] += c;
				else parts.Add(c.ToString());
			}
			parts.Reverse();
			for (int i = 0; i < parts.Count; i++)
			{
				char c = parts[i][0];
				if (!Ltr(c))
				{
					int m = "()[]{}<>".IndexOf(c);
					if (m >= 0) parts[i] = ")(][}{><"[m].ToString();
					continue;
				}
				int end = i;
				for (int k = i; k < parts.Count && (Ltr(parts[k][0]) || !Arabic(parts[k][0])); k++) if (Ltr(parts[k][0])) end = k;
				parts.Reverse(i, end - i + 1);
				i = end;
			}
			return string.Concat(parts);
		}
	}
}

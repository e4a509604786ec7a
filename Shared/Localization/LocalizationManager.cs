/*
 * Loads a tab-separated string table from one file and serves localized strings by token through a
 * single static instance. Create builds the instance, and its constructor calls LoadStrings, which
 * opens the file and passes the reader to AnalyzeLocalizationFile. That method uses the header row
 * to pick the column for the language and fills the dictionary with id-to-value pairs from every
 * later row. Instance is null before Create and after Destroy.
 */
using System;
using System.IO;
using System.Collections.Generic;


namespace Shared.Localization
{
	public enum Language { English, Spanish, Japanese };

	public class LocalizationManager
	{
		public const string LocalizationDir     = "Content/Localization";
		public const string LocalizationFilename = "strings";
		public const string LocalizationFileExt  = ".txt";


		private static LocalizationManager instance = null;

		private Language language;

		Dictionary<string, string> localizedStrs = new Dictionary<string, string>() ;



		//=============================================================================
		// Public Methods
		//=============================================================================
		public static LocalizationManager Instance
		{
			get	{ return instance; }
		}


		public Language Language
		{
			get { return language; }
		}


		/// <summary>
		/// A token with no entry comes back unchanged, so untranslated text still shows its id.
		/// </summary>
		public string this[string token]
		{
			get
			{ 
				string str;

				if (! localizedStrs.TryGetValue(token, out str))
				{
					str = token;
				}

				return str;
			}
		}

		/// <summary>
		/// Only Spanish maps to "sp"; every other value falls to the default "en".
		/// </summary>
		public static string GetLanguageAppendix(Language language)
		{
			string appendixStr = "en";

			switch (language)
			{
			default:
				appendixStr = "en";
				break;

			case Language.Spanish:
				appendixStr = "sp";
				break;

			}


			return appendixStr;
		}


		//=============================================================================
		// Private
		//=============================================================================
		LocalizationManager(Language language)
		{
			this.language = language;

			if (! LoadStrings(language))
			{
				// Load default (English) one instead.
				LoadStrings(Language.English);
			}
		}



		private bool LoadStrings(Language language)
		{
			bool result = true;

			// Clearing first means a second load starts from an empty table instead of mixing in
			// rows from an earlier attempt.
			localizedStrs.Clear();

			StreamReader reader = null;

			string fullPath = "";
			try
			{
				// The relative path is "Content/Localization/strings.txt" for every language,
				// because languages differ by column, not by file.
				fullPath = Path.Combine(LocalizationDir, LocalizationFilename + LocalizationFileExt);

				FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read);
				reader = new StreamReader(fs);

				AnalyzeLocalizationFile(reader);
			}
			catch (Exception)
			{
				// Any exception, including a missing file or a parse error, gives false; rows
				// added before the failure stay in the dictionary.
				result = false;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}

			return result;
		}

		private void AnalyzeLocalizationFile(StreamReader reader)
		{
			// On an empty file, firstLine is null and the Split in GetLanguageIndex throws, which
			// LoadStrings catches.
			string	firstLine = reader.ReadLine();

			int index = GetLanguageIndex(language, firstLine);
			// Column 0 holds ids, so a header match at column 0 is moved to 1; with the header
			// "ID\tEnglish\tSpanish", Spanish gives 2.
			index = Math.Max(1, index);

			while (! reader.EndOfStream)
			{
				string line = reader.ReadLine();
			
				string idStr;
				string valueStr;
				GetStrValue(line, index, out idStr, out valueStr);

				// A blank line splits into one empty column and is skipped.
				if (! String.IsNullOrEmpty(idStr))
				{
					// When an id appears again, the later row wins.
					if (! localizedStrs.ContainsKey(idStr))
					{
						// If not found, add new entry.
						localizedStrs.Add(idStr, valueStr);
					}
					else
					{
						// If found, replace with newly read value. Note, the value can be empty value, too.
						localizedStrs[idStr] = valueStr;
					}
				}
			}
		}


		// Debug purpose
		private void ExtractUsedCharacters()
		{
			// Collects the distinct UTF-16 code units of all values and tracks the lowest and
			// highest code above 10000 and below 19000.
			List<int> charList = new List<int>();

			int minCode = int.MaxValue;
			int maxCode = 0;


			foreach (KeyValuePair<string, string> item in localizedStrs)
			{
				string itemStr = item.Value;

				for (int i=0; i<itemStr.Length; ++i)
				{
					int charCode = itemStr[i];

					if ((charCode > 10000) && (charCode < 19000))
					{
						if (charCode < minCode)
						{
							minCode = charCode;
						}
						if (charCode > maxCode)
						{
							maxCode = charCode;
						}
					}

					if (charList.IndexOf(charCode) < 0)
					{
						charList.Add(charCode);
					}
				}
			}

			charList.Sort();





			// Make chars in ranges
			int firstCode = -1000;
			int lastCode = -1000;
			int totalChars = -1;
			foreach (int charCode in charList)
			{
				// Codes at most 10 apart share a range, and its whole span is counted: for 65, 66,
				// 80 the first code adds 1, cancelling the -1 start, 80 adds 2 for 65–66, and the
				// final line adds 1, giving 3.
				if (charCode - lastCode > 10)
				{
					// Next range
					totalChars += (lastCode - firstCode) + 1;
					firstCode = charCode;

                    lastCode = charCode;
				}
				else
				{
					// Same range
					lastCode = charCode;
				}
			}
			totalChars += (lastCode - firstCode) + 1;
		}

		private int GetLanguageIndex(Language language, string firstLine)
		{
			string[] headerColumns = firstLine.Split('\t');

			for (int i=0; i<headerColumns.Length; ++i)
			{
				// The match ignores case, so a "japanese" header selects Language.Japanese.
				if (headerColumns[i].ToLower() == language.ToString().ToLower())
				{
					return i;
				}
			}

			// If not found, return English
			return 1;
		}


		private void GetStrValue(string line, int index, out string idStr, out string valueStr)
		{
			string[] columns = line.Split('\t');
			if (columns.Length <= 0)
			{
				idStr    = "";
				valueStr = "";

				return;
			}


			idStr = columns[0];

			// A row shorter than the language column yields an empty value, which still replaces
			// an earlier entry.
			if (index < columns.Length)
			{
				valueStr = columns[index];
			}
			else
			{
				valueStr = "";
			}

		}

		//=============================================================================
		// Static Methods
		//=============================================================================
		private static Language FindOutLanguage()
		{
			return Language.English;
		}

		public static void Create()
		{
			// Later calls keep the existing instance until Destroy clears it.
			if (instance == null)
			{
				Language language = FindOutLanguage();
				instance = new LocalizationManager(language);
			}
	    }

		public static void Destroy()
		{
			instance = null;
		}
	}
}

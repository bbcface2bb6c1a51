using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Syvetix.GSUtils
{
	/// <summary>
	/// Program-wide paths, switches and theme. Each value comes from the appSettings of
	/// StandAloneFiler.exe.config when it is first read, with a plain default; Main and tests may
	/// set it, and setting a path or the theme to null brings back its default.
	/// </summary>
	public static class GeneralProperties
	{
		private static string corePath;
		private static string dataDirectory;
		private static bool? atParks;
		private static ThemeInfo themeInfo;

		/// <summary>
		/// Branding texts and images shown by the pages.
		/// </summary>
		public class ThemeInfo
		{
			public string ProductName { get; set; }
			public string CompanyName { get; set; }
			public string SupportName { get; set; }
			public string SupportContact { get; set; }

			/// <summary>
			/// Image file of the wizard's thumbnail: null keeps the control's own, empty shows none.
			/// </summary>
			public string ThumbnailLocation { get; set; }

			/// <summary>
			/// Image file of the wizard's top banner: null or empty keeps the control's own.
			/// </summary>
			public string BackgroundImage { get; set; }
		}

		/// <summary>
		/// The folder the program runs from (default: the folder of the running exe).
		/// </summary>
		public static string GSCCorePath
		{
			get
			{
				if (corePath == null)
				{
					corePath = AppDomain.CurrentDomain.BaseDirectory;
				}
				return corePath;
			}
			set { corePath = value; }
		}

		/// <summary>
		/// The folder of the filings, their history, nccs2.dat and the log: the DataDirectory
		/// setting, else "StandAloneFiler" under the user's local application data. It is created
		/// when missing.
		/// </summary>
		public static string GSCDataDirectory
		{
			get
			{
				if (dataDirectory == null)
				{
					dataDirectory = Setting("DataDirectory", null)
						?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StandAloneFiler");
				}
				Directory.CreateDirectory(dataDirectory);
				return dataDirectory;
			}
			set { dataDirectory = value; }
		}

		/// <summary>
		/// True when the AtParks setting is "true": submissions are then sent as tests.
		/// </summary>
		public static bool AtParks
		{
			get
			{
				if (atParks == null)
				{
					atParks = string.Equals(Setting("AtParks", null), "true", StringComparison.OrdinalIgnoreCase);
				}
				return atParks.Value;
			}
			set { atParks = value; }
		}

		/// <summary>
		/// The theme, from the settings named like its properties (e.g. "ProductName").
		/// </summary>
		public static ThemeInfo GlobalThemeInfo
		{
			get
			{
				if (themeInfo == null)
				{
					themeInfo = new ThemeInfo
					{
						ProductName = Setting("ProductName", "StandAloneFiler"),
						CompanyName = Setting("CompanyName", "Filing Service"),
						SupportName = Setting("SupportName", "Support"),
						SupportContact = Setting("SupportContact", "support@example.com"),
						ThumbnailLocation = Setting("ThumbnailLocation", null),
						BackgroundImage = Setting("BackgroundImage", null)
					};
				}
				return themeInfo;
			}
			set { themeInfo = value; }
		}

		/// <summary>
		/// Reads the key/value pairs of the &lt;add key="..." value="..."/&gt; elements of a settings
		/// file in appSettings form. A missing file gives an empty dictionary.
		/// </summary>
		public static Dictionary<string, string> GetApplicationSettings(string settingsXmlPath)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			if (!File.Exists(settingsXmlPath))
			{
				return settings;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(settingsXmlPath);
			foreach (XmlElement add in doc.GetElementsByTagName("add"))
			{
				settings[add.GetAttribute("key")] = add.GetAttribute("value");
			}
			return settings;
		}

		/// <summary>
		/// An appSettings value of the program's config file, or the default when it is missing or empty.
		/// </summary>
		private static string Setting(string key, string defaultValue)
		{
			string value = ConfigurationManager.AppSettings[key];
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}
	}
}

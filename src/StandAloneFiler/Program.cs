using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Syvetix.GSUtils;
using Syvetix.Registration;

namespace Syvetix.StandAloneFiler
{
	/// <summary>
	/// Starts the submission wizard on an EFP builder output folder:
	/// StandAloneFiler.exe &lt;folder&gt;. The registration is read from registration.xml in the
	/// data directory.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			try
			{
				RegistrationInfo ri = ReadRegistration();
				Application.Run(new SubmitterWizard(ri, args[0]));
				return 0;
			}
			// The program's own errors: UserFriendlyException, and the plain Exception that the
			// wizard throws for a folder without AtlasEFiling.xml or BuildResult.xml.
			catch (Exception ex) when (ex is UserFriendlyException || ex.GetType() == typeof(Exception))
			{
				VisualUtils.ShowError(ex.Message, GeneralProperties.GlobalThemeInfo.ProductName);
				return 1;
			}
		}

		public static RegistrationInfo ReadRegistration()
		{
			string file = Path.Combine(GeneralProperties.GSCDataDirectory, "registration.xml");
			if (!File.Exists(file))
				throw new UserFriendlyException("There is no registration file at " + file + ".");
			using (FileStream fs = File.OpenRead(file))
			{
				return (RegistrationInfo)new XmlSerializer(typeof(RegistrationInfo)).Deserialize(fs);
			}
		}
	}
}

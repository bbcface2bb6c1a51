using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Syvetix.GSUtils;
using Syvetix.Registration;

namespace Syvetix.StandAloneFiler
{
	/// <summary>
	/// Starts the submission wizard on an EFP builder output folder:
	/// StandAloneFiler.exe &lt;folder&gt;, or straight on the PTS engine's instructions:
	/// StandAloneFiler.exe --instructions &lt;type&gt; &lt;jur&gt; &lt;repDate&gt; &lt;dataDir&gt;
	/// &lt;submissionType&gt; &lt;atlasID&gt; &lt;returnName&gt; &lt;agencyName&gt;. The registration is read
	/// from registration.xml in the data directory.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			try
			{
				Application.Run(CreateWizard(args, ReadRegistration()));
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

		/// <summary>
		/// The wizard Main runs for its arguments.
		/// </summary>
		public static SubmitterWizard CreateWizard(string[] args, RegistrationInfo ri)
		{
			if (args[0] == "--instructions")
				return new SubmitterWizard(args[1], args[2], DateTime.Parse(args[3], CultureInfo.InvariantCulture), ri, args[4], args[5], int.Parse(args[6]), args[7], args[8]);
			return new SubmitterWizard(ri, args[0]);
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

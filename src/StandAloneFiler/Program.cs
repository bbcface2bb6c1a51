using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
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
	/// from registration.xml in the data directory. StandAloneFiler.exe --build &lt;filing.xml&gt;
	/// builds the e-file of a filing first; StandAloneFiler.exe &lt;fi.dat&gt; reopens a saved filing.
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
			int needed = args.Length == 0 ? 1 : args[0] == "--instructions" ? 9 : args[0] == "--build" ? 2 : 1;
			if (args.Length < needed)
				throw new UserFriendlyException("Start the program in one of these ways:\n  StandAloneFiler.exe <output folder>\n  StandAloneFiler.exe --instructions <type> <jurisdiction> <reporting date> <data folder> <submission type> <Atlas ID> <return name> <agency name>\n  StandAloneFiler.exe --build <filing.xml>\n  StandAloneFiler.exe <fi.dat>");
			if (args[0] == "--instructions")
				return new SubmitterWizard(args[1], args[2], DateTime.Parse(args[3], CultureInfo.InvariantCulture), ri, args[4], args[5], int.Parse(args[6]), args[7], args[8]);
			if (args[0] == "--build")
				return BuildFiling(args[1], ri);
			if (File.Exists(args[0]))
				return new SubmitterWizard(ReopenFiling(args[0]), ri);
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

		/// <summary>
		/// Builds the e-file of the filing that filing.xml hands over (a FilingInfo saved with
		/// XmlSerializer, less the messages and totals that the build makes; InputXML may be
		/// relative to filing.xml) and gives the wizard that submits it.
		/// </summary>
		public static SubmitterWizard BuildFiling(string filingXml, RegistrationInfo ri)
		{
			XmlAttributeOverrides builtLater = new XmlAttributeOverrides();
			foreach (string member in new string[] { "Warnings", "Errors", "Totals" })
				builtLater.Add(typeof(FilingInfo), member, new XmlAttributes { XmlIgnore = true });
			FilingInfo fi;
			using (FileStream fs = File.OpenRead(filingXml))
			{
				fi = (FilingInfo)new XmlSerializer(typeof(FilingInfo), builtLater).Deserialize(fs);
			}
			fi.InputXML = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(filingXml)), fi.InputXML);
			fi.RegistrationInfo = ri;
			new FileBuilder(fi).Build((step, total) => Logger.WriteToLog(string.Format("Building: {0} of {1}", step, total)));
			FileBuilder.FillTransmittalInfos(fi);
			return new SubmitterWizard(fi, ri);
		}

		/// <summary>
		/// Reopens a filing saved as fi.dat, as from the history, so that its status can be
		/// checked. A filing saved in one of the older shapes is converted.
		/// </summary>
		public static FilingInfo ReopenFiling(string fiDat)
		{
			object saved;
			using (FileStream fs = File.OpenRead(fiDat))
			{
				saved = new BinaryFormatter().Deserialize(fs);
			}
			FilingInfo fi = saved is OldFilingInfo ? new FilingInfo((OldFilingInfo)saved)
				: saved is OlderFilingInfo ? new FilingInfo((OlderFilingInfo)saved) : (FilingInfo)saved;
			fi.FromHistory = true;
			return fi;
		}
	}
}

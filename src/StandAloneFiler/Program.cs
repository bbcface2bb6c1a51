using System;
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
	/// StandAloneFiler.exe &lt;folder&gt;. The registration is read from registration.xml in the
	/// data directory.
	/// StandAloneFiler.exe --build &lt;filing.xml&gt; builds the e-file of a filing first;
	/// StandAloneFiler.exe &lt;fi.dat&gt; reopens a saved filing.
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
				if (args[0] == "--build")
				{
					Application.Run(BuildFiling(args[1], ri));
					return 0;
				}
				if (File.Exists(args[0]))
				{
					Application.Run(new SubmitterWizard(ReopenFiling(args[0]), ri));
					return 0;
				}
				Application.Run(new SubmitterWizard(ri, args[0]));
				return 0;
			}
			catch (UserFriendlyException ex)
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

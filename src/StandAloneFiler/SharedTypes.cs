using System;

namespace Syvetix.StandAloneFiler
{
	public delegate void TotalDelegate( string filename, string compname, string regkey );
	public delegate void FilingInfoDelegate( int step, int total );
	public delegate void SubmissionCompleteDelegate( bool success );

	#region StatusCodes
	/// <summary>
	/// The explicit values are fixed so a stored or compared integer keeps its meaning; don't
	/// renumber them.
	/// </summary>
	public enum FilingStatus : int
	{
		Error			=  0,	// Filing Request has failed
		Pending			=  1,	// Filing not complete
		Complete		=  2,	// Filing was complete or accepted
		CriticalError	=  3,	// Should kick off to agent
		Warning			=  4,	// Filing built with warnings
	}
	#endregion

	#region Enumerations
	/// <summary>
	/// Enum choices for submitting the file.
	/// </summary>
	[Serializable]
	public enum EFileSubmissionType
	{
		/// <summary>
		/// Explicit values tie each option to its number when serialized; keep them stable when
		/// adding options.
		/// </summary>
		Media				= 0,
		Internet			= 1,
		All					= 2,
		None				= 3
	}

	/// <summary>
	/// Empty is 0, the default value of an unset field of this type.
	/// </summary>
	public enum FilingOptionMatt
	{
		Empty,
		Diskette,
		CD,
		Internet
	}
	#endregion Enumerations

	/// <summary>
	/// Common interface for all filing options
	/// </summary>
	public interface ICreator
	{
		/// <summary>
		/// Checked for each filing so that a single creator can be picked to build it.
		/// </summary>
		bool ClaimResponsibility( FilingInfo fiToBuild );
		/// <summary>
		/// The built file's path comes back through OutputFile, which every normal return from
		/// Build must assign.
		/// </summary>
		void Build( FilingInfo fiToBuild, FilingInfoDelegate callback, out string OutputFile );
	}

	/// <summary>
	/// Defines the interface for determining 
	/// if a submitter should submit the file
	/// </summary>
	public interface ISubmitter
	{
		/// <summary>
		/// This method determines if this particular submitter
		/// will handle the file submission
		/// </summary>
		/// <returns>true if the submitter will handle the submission</returns>
		bool IsSupported( EFileOption efo );

		/// <summary>
		/// This method allows the embedded wizard a chance to
		/// determine the next wizard page to display
		/// </summary>
		/// <returns>the next wizard page, null if no wizard page to show</returns>
		Syvetix.WizardControl.WizardPage GetNext( string id );

		/// <summary>
		/// This method allows the submitter to determine if they
		/// have everything they need to submit the file 
		/// </summary>
		Syvetix.WizardControl.WizardState GetState();

	}
}

/*
 * Creates a snapshot from a parent company ID and a string company ID.
 */
namespace Syvetix.StandAloneFiler.ICreators.EFP94xSnapshotCreators
{
    internal interface IEFP94xSnapshotCreator
    {
        int CreateSnapshot(int parentCompanyID, string theirCompanyID);
    }
}

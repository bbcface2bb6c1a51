using System;
using System.IO;
using Syvetix.StandAloneFiler.HistoryClasses;
using Xunit;

namespace StandAloneFiler.Tests
{
    /// <summary>
    /// Round-trips EFPSubmissionCollection through its folder: reading a folder without the file
    /// gives an empty collection, SerializeMyself writes it, and DeserializeEFPSubmissionCollection
    /// reads it back. A file whose root holds no submission list still accepts a new submission.
    /// </summary>
    public class HistoryTests
    {
        [Fact]
        public void SubmissionsSurviveSaveAndLoad()
        {
            string dir = TestFolders.NewTemp();
            // The folder is new, so there is no history file yet, and the collection starts empty
            // with a null LastSubmission.
            var collection = EFPSubmissionCollection.DeserializeEFPSubmissionCollection(dir);
            Assert.Null(collection.LastSubmission);

            collection.AddANewSubmission(new SubmissionInfo { SubmissionDate = new DateTime(2026, 1, 5), SubmissionID = "OLD", SubmissionMode = HistoryUtils.SubmissionMode.Manual });
            collection.AddANewSubmission(new SubmissionInfo { SubmissionDate = new DateTime(2026, 2, 5), SubmissionID = "NEW", SubmissionMode = HistoryUtils.SubmissionMode.Auto });
            collection.SerializeMyself(dir);

            var loaded = EFPSubmissionCollection.DeserializeEFPSubmissionCollection(dir);
            Assert.Equal(2, loaded.AllSubmissionsForThisBuild.Count);
            // "NEW" is both the one added last and the one with the later date.
            Assert.Equal("NEW", loaded.LastSubmission.SubmissionID);
            // A UserName that was never set comes back as an empty string, not null.
            Assert.Equal("", loaded.LastSubmission.UserName);
        }

        [Fact]
        public void AddingToAFileWithoutAListWorks()
        {
            string dir = TestFolders.NewTemp();
            // The root element holds only a namespace declaration and no submission list.
            File.WriteAllText(Path.Combine(dir, EFPSubmissionCollection.FILENAME),
                "<EFPSubmissionCollection xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"></EFPSubmissionCollection>");

            var loaded = EFPSubmissionCollection.DeserializeEFPSubmissionCollection(dir);
            loaded.AddANewSubmission(new SubmissionInfo { SubmissionID = "A1" });

            Assert.Equal("A1", loaded.LastSubmission.SubmissionID);
        }
    }
}

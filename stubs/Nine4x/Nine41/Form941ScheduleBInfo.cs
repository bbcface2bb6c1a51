// Data class of the API messenger's DTO library (the 94x payload posted to the filing API), written from its one caller, Form94xAPISnapshotCreator.
namespace GSC.Messaging.Objects.Nine4x.Nine41
{
    /// <summary>
    /// Schedule B of a 941: the daily tax liability of each month of the quarter.
    /// </summary>
    public class Form941ScheduleBInfo
    {
        public ScheduleBMonthlyAmounts Month1 { get; set; }

        public ScheduleBMonthlyAmounts Month2 { get; set; }

        public ScheduleBMonthlyAmounts Month3 { get; set; }
    }
}

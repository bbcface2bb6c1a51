// Data class of the API messenger's DTO library (the 94x payload posted to the filing API), written from its one caller, Form94xAPISnapshotCreator.
using System.Collections.Generic;

namespace GSC.Messaging.Objects.Nine4x.Nine41.Twenty20
{
    /// <summary>
    /// One company's 941 for a 2020 quarter 2 to 4: employer, 941 lines, the extra 2020 lines (null when none), Schedule B and Schedule R.
    /// </summary>
    public class Form941CollectionTwenty20Q234
    {
        public Form94xEmployerInfo CompanyInfo { get; set; }

        public Form941Info Data941 { get; set; }

        public Form941ScheduleBInfo DataScheduleB { get; set; }

        public List<Form941ScheduleRInfo> DataScheduleR { get; set; }

        public Form941InfoTwenty20Q234 Extra941Data { get; set; }
    }
}

// Data class of the API messenger's DTO library (the 94x payload posted to the filing API), written from its one caller, Form94xAPISnapshotCreator.
namespace GSC.Messaging.Objects.Nine4x.Nine41
{
    /// <summary>
    /// One month of Schedule B: the tax liability of each day (the caller sets DayNAmount by name).
    /// </summary>
    public class ScheduleBMonthlyAmounts
    {
        public decimal Day1Amount { get; set; }

        public decimal Day2Amount { get; set; }

        public decimal Day3Amount { get; set; }

        public decimal Day4Amount { get; set; }

        public decimal Day5Amount { get; set; }

        public decimal Day6Amount { get; set; }

        public decimal Day7Amount { get; set; }

        public decimal Day8Amount { get; set; }

        public decimal Day9Amount { get; set; }

        public decimal Day10Amount { get; set; }

        public decimal Day11Amount { get; set; }

        public decimal Day12Amount { get; set; }

        public decimal Day13Amount { get; set; }

        public decimal Day14Amount { get; set; }

        public decimal Day15Amount { get; set; }

        public decimal Day16Amount { get; set; }

        public decimal Day17Amount { get; set; }

        public decimal Day18Amount { get; set; }

        public decimal Day19Amount { get; set; }

        public decimal Day20Amount { get; set; }

        public decimal Day21Amount { get; set; }

        public decimal Day22Amount { get; set; }

        public decimal Day23Amount { get; set; }

        public decimal Day24Amount { get; set; }

        public decimal Day25Amount { get; set; }

        public decimal Day26Amount { get; set; }

        public decimal Day27Amount { get; set; }

        public decimal Day28Amount { get; set; }

        public decimal Day29Amount { get; set; }

        public decimal Day30Amount { get; set; }

        public decimal Day31Amount { get; set; }
    }
}

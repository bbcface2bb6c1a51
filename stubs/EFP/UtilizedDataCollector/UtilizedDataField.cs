// The EFP library's data types (the maker's e-file engine cannot be had here): the fields a filing uses
// and the entity (Company, Employee...) each belongs to.
namespace Syvetix.EFP.UtilizedDataCollector
{
    /// <summary>
    /// An entity of the filing data, e.g. "Company" or "Employee".
    /// </summary>
    public class DataEntity
    {
        public DataEntity()
        {
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// A field a filing uses, and the entity it belongs to.
    /// </summary>
    public class UtilizedDataField
    {
        public UtilizedDataField()
        {
        }

        public string FieldName { get; set; }

        public DataEntity ParentDataEntity { get; set; }
    }
}

/*
 * Ten job classifications, numbered from zero in listed order, so reordering changes each member's
 * integer value.
 */
namespace Syvetix.EEO
{
    public enum JobClassification
    {
        ExecutiveOrSeniorManagers,
        FirstOrMidLevelManagers,
        Professionals,
        Technicians,
        SalesWorkers,
        ClericalOffice,
        SkilledCraftWorkers,
        SemiskilledOperatives,
        UnskilledLaborers,
        ServiceWorkers
    }
}

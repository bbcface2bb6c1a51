// Data class of the registration service (the IDs under which product actions are logged); the name is invented, the caller reads it through var.
namespace Syvetix.Registration.ServiceModels.CloudModels.ProductRegistration
{
    /// <summary>
    /// The IDs that a ProductActionLog is recorded against.
    /// </summary>
    public class RegEntity
    {
        public int RegEntityID { get; set; }

        public string RegProductID { get; set; }

        public int RegProductItemID { get; set; }
    }
}

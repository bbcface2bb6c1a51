// Data class of the registration service (its request to find the registration entity of a filing type and jurisdiction); used with the RegistrationServiceClient stand-in.
namespace Syvetix.Registration.ServiceModels.CloudModels.ProductRegistration
{
    /// <summary>
    /// Asks which registration entity a filing type and jurisdiction belong to, for a product.
    /// </summary>
    public class JurTypeToEntityRequest
    {
        public string EFilingType { get; set; }

        public string Jurisdiction { get; set; }

        public string RegProductID { get; set; }
    }
}

// Data class of the registration service (the answer to JurTypeToEntityRequest); the name is invented, the caller reads it through var.
namespace Syvetix.Registration.ServiceModels.CloudModels.ProductRegistration
{
    /// <summary>
    /// The registration entity found for a JurTypeToEntityRequest.
    /// </summary>
    public class JurTypeToEntityResponse
    {
        public RegEntity RegEntity { get; set; }
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using Lanvelio.Models.Care;
using Lanvelio.Models.Patients;
using Refit;

namespace Lanvelio.Services.Galvano
{
    /// <summary>
    /// The GalvanoWeb calls; every call carries the HTTP Basic credentials of the signed-in user.
    /// </summary>
    public interface IGalvanoRestService
    {
        [Get("/api/authenticate")]
        Task<bool> Authenticate();

        [Get("/api/applications")]
        Task<List<string>> Applications();

        [Get("/api/patients")]
        Task<List<Patient>> GetPatients();

        [Post("/api/care")]
        Task SaveCare([Body] CareItem item);
    }
}

/*
 * Class with no state and only an empty parameterless constructor.
 */
namespace Lanvelio.Services.Identity
{
    public class IdentityService
    {

        #region Constructor

        public IdentityService()
        {
        }

        #endregion
    }
}

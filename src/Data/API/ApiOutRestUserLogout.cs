/*
 * REST logout reply that adds nothing to ApiOut.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestUserLogout : ApiOut
    {
    }
}

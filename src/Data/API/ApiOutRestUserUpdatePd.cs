/*
 * REST reply for the pd change that adds nothing to ApiOut.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestUserUpdatePd : ApiOut
    {
    }
}

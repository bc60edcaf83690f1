/*
 * REST reply that reuses every field of the login reply unchanged.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestUserQrcode : ApiOutRestUserLogin
    {
    }
}

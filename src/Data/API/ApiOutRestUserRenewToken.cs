/*
 * REST reply that adds only the renewed token to ApiOut.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestUserRenewToken : ApiOut
    {
        public string token { get; set; }
    }
}

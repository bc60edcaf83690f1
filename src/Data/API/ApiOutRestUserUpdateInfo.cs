/*
 * REST reply that adds only the update time, as text, to ApiOut.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestUserUpdateInfo : ApiOut
    {
        public string udate { get; set; }
    }
}

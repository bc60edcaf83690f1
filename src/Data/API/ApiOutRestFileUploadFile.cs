/*
 * Response that adds udate and idate, both as strings, to rcode and rdesc.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestFileUploadFile : ApiOut
    {
        public string udate { get; set; }             
        public string idate { get; set; }             
    }
}

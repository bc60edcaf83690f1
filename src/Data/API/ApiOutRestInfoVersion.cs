/*
 * Response that adds the cloudpc version, id and name as strings to rcode and rdesc.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestInfoVersion : ApiOut
    {
        public string cloudpcversion { get; set; }    
        public string cloudpcid { get; set; }         
        public string cloudpcname { get; set; }           
    }
}

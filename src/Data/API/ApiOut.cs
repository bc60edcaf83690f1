/*
 * Base response with a numeric rcode and a text rdesc. The static RCODE_ and RDESC_ fields come in
 * matching pairs that are meant to be assigned together.
 */
using System;

namespace IxdaLin.Data.API
{
    public class ApiOut
    {
        /// <summary>
        /// Stays 0 until a handler sets it.
        /// </summary>
        public int rcode { get; set; }
        public string rdesc { get; set; }

        public static int RCODE_OK                       = 200;
        public static int RCODE_BAD_REQUEST              = 400;
        public static int RCODE_UNAUTHORIZED             = 403;
        public static int RCODE_NOT_FOUND                = 404;
        public static int RCODE_NOT_ALLOWED              = 405;
        public static int RCODE_UNEXPECTED_ERROR         = 500;
        public static int RCODE_FILE_ACCESS_EXCEPTION         = 502;

        public static string RDESC_OK = "OK"; 
        public static string RDESC_BAD_REQUEST = "Bad Request";     
        public static string RDESC_UNAUTHORIZED = "Unauthrozed";        
        public static string RDESC_NOT_FOUND = "Not Found";        
        public static string RDESC_NOT_ALLOWED = "Not allowed";             
        public static string RDESC_UNEXPECTED_ERROR = "System Error";      
        public static string RDESC_FILE_ACCESS_EXCEPTION = "File Access Exception";

        /// <summary>
        /// Sets both fields from the 500 pair at once, so the code and its text stay consistent.
        /// Any subclass data already set is left as is.
        /// </summary>
        public void SetUnexpectedError()
        {
            rcode = RCODE_UNEXPECTED_ERROR; 
            rdesc = RDESC_UNEXPECTED_ERROR; 
        }
    }
}

/*
 * Base for websocket replies: a numeric result code, taken from the constants here, and its text.
 * The codes reuse HTTP status numbers, and each description constant pairs with the code of the
 * same suffix.
 */
namespace IxdaLin.Data.API
{
    public class WsApiOut : WsApi
    {
        public const int RCODE_OK = 200;
        public const int RCODE_BAD_REQUEST = 400;
        public const int RCODE_UNAUTHORIZED = 403;
        public const int RCODE_NOT_FOUND = 404;
        public const int RCODE_NOT_ALLOWED = 405;
        public const int RCODE_BUSY = 409;
        public const int RCODE_UNEXPECTED_ERROR = 500;

        public const string RDESC_OK = "OK";
        public const string RDESC_BAD_REQUEST = "Bad Request";
        public const string RDESC_UNAUTHORIZED = "Unauthrozed";
        public const string RDESC_NOT_FOUND = "Not Found";
        public const string RDESC_NOT_ALLOWED = "Not Allowed";
        /// <summary>
        /// This is the only description without an RCODE constant of its own.
        /// </summary>
        public const string RDESC_PATTERN_NO_MATCH = "Pattern no match";
        public const string RDESC_BUSY = "Busy";
        public const string RDESC_UNEXPECTED_ERROR = "System Error";

        public int rcode { get; set; }
        public string rdesc { get; set; }
    }
}

namespace IxdaLin.Data.API
{
    /// <summary>
    /// REST login reply. Later WebSocket logins must send the did and token from this reply.
    /// </summary>
    public class ApiOutRestUserLogin : ApiOut
    {
        /// <summary>
        /// 단말기 ID
        /// </summary>
        public string did { get; set; }

        /// <summary>
        /// 기기인증 Token
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// Cloudpc ID
        /// </summary>
        public string cloudpcid { get; set; }

        /// <summary>
        /// Cloudpc NAME
        /// </summary>
        public string cloudpcname { get; set; }

        /// <summary>
        /// User ID
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// User Name
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// GMC 등록 토큰
        /// </summary>
        public string gcm_senserid { get; set; }
    }
}

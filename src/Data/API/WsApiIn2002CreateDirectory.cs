namespace IxdaLin.Data.API
{
    /// <summary>
    /// Request to create a folder.
    /// </summary>
    public class WsApiIn2002CreateDirectory : WsApiIn
    {
        /// <summary>
        /// 폴더의 전체 경로. 서버에서 생성됨
        /// </summary>
        public string filenamefull { get; set; }
    }
}

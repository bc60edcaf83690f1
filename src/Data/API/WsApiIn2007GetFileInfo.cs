namespace IxdaLin.Data.API
{
    /// <summary>
    /// Request for the details of a single file or folder.
    /// </summary>
    public class WsApiIn2007GetFileInfo : WsApiIn
    {
        /// <summary>
        /// 파일의 전체 경로
        /// </summary>
        public string filenamefull { get; set; }

        /// <summary>
        /// 폴더인 경우 1. 파일인 경우 0
        /// </summary>
        public int isdirectory { get; set; }
    }
}

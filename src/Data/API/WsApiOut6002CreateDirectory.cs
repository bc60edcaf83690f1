namespace IxdaLin.Data.API
{
    /// <summary>
    /// Reply that returns the full path of the folder that was created.
    /// </summary>
    public class WsApiOut6002CreateDirectory : WsApiOut
    {
        /// <summary>
        /// 생성한 폴더의 full path
        /// </summary>
        public string filenamefull { get; set; }
    }
}

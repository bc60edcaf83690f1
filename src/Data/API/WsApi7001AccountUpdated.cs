namespace IxdaLin.Data.API
{
    /// <summary>
    /// Pushed when an account is created, updated or deleted.
    /// </summary>
    public class WsApi7001AccountUpdated : WsApi
    {
        public string fromuserid { get; set; }

        /// <summary>
        /// 동기화 액션(1. CREATE 2. UPDATE 3. DELETE)
        /// </summary>
        public int action { get; set; }
    }
}

namespace IxdaLin.Data.API
{
    /// <summary>
    /// Pushed to clients when a path is marked or unmarked for offline use.
    /// </summary>
    public class WsApi7003OfflinefileUpdated : WsApi
    {
        public string filenamefull { get; set; }

        /// <summary>
        /// 동기화 액션(1. CREATE 2. UPDATE 3. DELETE)
        /// </summary>
        public int action { get; set; }
    }
}

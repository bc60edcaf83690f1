namespace IxdaLin.Data.API
{
    /// <summary>
    /// Pushed to clients when a share record changes between two users.
    /// </summary>
    public class WsApi7002SharefileUpdated : WsApi
    {
        public string filenamefull { get; set; }
        public string fromuserid { get; set; }
        public string touserid { get; set; }

        /// <summary>
        /// 동기화 액션(1. CREATE 2. UPDATE 3. DELETE)
        /// </summary>
        public int action { get; set; }
    }
}

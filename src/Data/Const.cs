namespace IxdaLin.Data
{
    class Const
    {
        public const int DEFAULT_WEBSERVER_PORT = 9000;
        /// <summary>
        /// Period of the file check in seconds. FILE_NOTIFY_TIME_MIN is the lowest period allowed.
        /// </summary>
        public const int DEFAULT_FILE_NOTIFY_TIME = 300;          // 주기적으로 파일 체크
        public const int FILE_NOTIFY_TIME_MIN = 60;
        public const int CHECK_EVENTLOG_TIME = 21600;             // 6시간, 로그 에러 체크
        public const int CHECK_EVENTLOG_TIME_MIN = 3600;          // 1시간, 로그 에러 체크
        /// <summary>
        /// Number of rows kept in the event log table.
        /// </summary>
        public const long EVENTLOG_RESERVED_ROWS = 10000;         // 로그 테이블 보관건수
    }
}

using System.Collections.Generic;

namespace IxdaLin.Data.API
{
    /// <summary>
    /// Request to share a path. It takes either a single touserid or a list of user IDs in
    /// touseridlist.
    /// </summary>
    public class WsApiIn2101Sharefile : WsApiIn
    {
        public string filenamefull { get; set; }
        public string fromuserid { get; set; }
        public string touserid { get; set; }
        public List<string> touseridlist { get; set; }
        public int action { get; set; }

        /// <summary>
        /// 파일이면 0, 폴더이면 1. 이 API를 사용하는 앱에서 이 변수에 올바르지 않은 값을 설정하는 버그가 존재해 서버에서 이 값만 보고 공유 항목을 세팅할 수 없다.
        /// 공유하고자 하는 항목의 경로를 가지고 폴더인지 파일인지 판단한다. 4버전에서는 isdirectory 값을 무시한다.
        /// </summary>
        public int isdirectory { get; set; }
    }
}

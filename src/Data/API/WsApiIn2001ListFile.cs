namespace IxdaLin.Data.API
{
    /// <summary>
    /// Request to list one folder page by page. page_count and row_count are filled in by the
    /// server.
    /// </summary>
    public class WsApiIn2001ListFile : WsApiIn
    {
        /// <summary>
        /// 조회하고자 하는 폴더의 full path. '내 폴더'의 full path는 다음과 같다. {cloudpcid}/{userid}/home/
        /// </summary>
        public string parentpath { get; set; }

        /// <summary>
        /// 페이지 번호
        /// </summary>
        public int page_no { get; set; }

        /// <summary>
        /// 페이지당 출력할 최대 파일 개수
        /// </summary>
        public int max_result { get; set; }

        /// <summary>
        /// 전체 페이지 수. 서버에서 설정된 값. 조회용
        /// </summary>
        public int page_count { get; set; }

        /// <summary>
        /// main화면에 표시할 파일 숫자
        /// </summary>
        public int row_count { get; set; }
    }
}

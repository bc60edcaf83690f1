namespace IxdaLin.Data.API
{
    /// <summary>
    /// Request for a paged keyword search. page_count and row_count are filled in by the server.
    /// </summary>
    public class WsApiIn2006SearchFile : WsApiIn
    {
        /// <summary>
        /// 키워드
        /// </summary>
        public string keyword { get; set; }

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

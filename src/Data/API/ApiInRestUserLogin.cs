namespace IxdaLin.Data.API
{
    /// <summary>
    /// REST login request. authtype decides how pd is read. ostype is one of the listed hex codes,
    /// for example 0x7002 for an Android phone.
    /// </summary>
    public class ApiInRestUserLogin : ApiIn
    {
        /// <summary>
        /// 유저 ID
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// 패스워드
        /// </summary>
        public string pd { get; set; }

        /// <summary>
        /// 클라이언트장치 ID
        /// </summary>
        public string did { get; set; }

        /// <summary>
        /// 패스워드 인증유형(1:평문 패스워드, 2:패스워드 암호화)
        /// </summary>
        public int authtype { get; set; }

        /// <summary>
        /// OS 타입( TABLET_ANDROID:0x7001; PHONE_ANDROID:0x7002; TABLET_IOS:0x7003; PHONE_IOS:0x7004; TABLET_IPAD:0x7005; PC_WINDOWS7:0x7006; PC_WINDOWS10:0x7007; PC_WINDOWS11:0x7008; PC_MAC:0x7009; PC_UBUNTU:0x700A;)
        /// </summary>
        public int ostype { get; set; }

        /// <summary>
        /// 클라이언트 OS 버전
        /// </summary>
        public string osver { get; set; }

        /// <summary>
        /// 클라이언트 APP 버전
        /// </summary>
        public string appver { get; set; }

        /// <summary>
        /// 스테이징앱 여부. 스테이징앱은 정식앱과는 다른 다른 웹소켓 서버(스테이징 Cloudcenter)로 연결된다.(1:정식앱, 2:스테이징앱)
        /// </summary>
        public int stagingapp { get; set; }

        /// <summary>
        /// 단말기 모델
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// 단말기 제조사
        /// </summary>
        public string mf { get; set; }

        /// <summary>
        /// 단말기 이름
        /// </summary>
        public string devicename { get; set; }
    }
}

namespace ZalviVia.QR
{
    /// <summary>
    /// 접속 정보 하나(IP, 계정, DB명, 포트). DBContactor가 채우고 연결 문자열을 만든다.
    /// </summary>
    public class DBInfomation
    {
        public string IP { get; set; }
        public string ID { get; set; }
        public string Password { get; set; }
        public string DBName { get; set; }
        public int Port { get; set; } = 3306;

        public string MakeConn()
        {
            return $"Server={IP};Port={Port};Database={DBName};Uid={ID};Pwd={Password};";
        }

        /// <summary>
        /// The signage server is reached over the internet, so its connection gives up sooner.
        /// </summary>
        public string MakeConn2()
        {
            return MakeConn() + "Connection Timeout=5;";
        }
    }
}

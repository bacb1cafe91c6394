namespace DRANERIO.DRANERIO.Module
{
    class ComVersion
    {
        /// <summary>
        /// 本アプリの名前
        /// </summary>
        public static readonly string CNST_APPLICATION_NAME = "SYVORIA-スマートフォン向けHTML出力アプリケーション";

        /// <summary>
        /// 本アプリのバージョン
        /// </summary>
        public static readonly string CNST_VERSION = "1.0.2.0";

        /// <summary>
        /// 本アプリの著作権表記
        /// </summary>
        public static readonly string CNST_COPYRIGHT = "(C) ELLEZA Athletic Goods Co., Ltd.";
    }
}

namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// 共通データ定義クラス
    /// </summary>
    class ComDef
    {
        /// <summary>
        /// OPTION_SETTING.iniのパス
        /// </summary>
        public static readonly string CNST_OPTION_SETTING_PATH = "./OptionSetting/OPTION_SETTING.ini";

        /// <summary>
        /// SYVORIA_HTML_SETTING.iniのパス
        /// </summary>
        public static readonly string CNST_SYVORIA_HTML_SETTING_PATH = "./DraneRioSetting/SYVORIA_HTML_SETTING.ini";

        /// <summary>
        /// DBへの接続情報
        /// </summary>
        public static readonly string CNST_CONNECTION_STRING = "Data Source=(Local);Initial Catalog=SYVORIA;Persist Security Info=True;User ID=sa;Password=<DB_PASSWORD>";

        /// <summary>
        /// 出力済みHTMLファイル出力先フォルダ本体
        /// </summary>
        public static readonly string CNST_PATH_OUTPUT_HTML = "./OutputHtml/";

        /// <summary>
        /// 静的ファイル生成用参照フォルダ
        /// </summary>
        public static readonly string CNST_PATH_OUTPUT_HTML_BASE = "./OutputHtmlBase/";

        /// <summary>
        /// 静的ファイル用参照フォルダ
        /// </summary>
        public static readonly string CNST_PATH_BASE_HTML = "./BaseHtml/";

        /// <summary>
        /// 出力先パス
        /// </summary>
        public static readonly string CNST_PATH_NANA21V = "syvoria/";

        /// <summary>
        /// SYVORIAの動的ファイル出力先パス
        /// </summary>
        public static readonly string CNST_PATH_SHTML = CNST_PATH_OUTPUT_HTML + CNST_PATH_NANA21V + @"shtml/";

        /// <summary>
        /// 種目定義
        /// </summary>
        public static readonly string[] CNST_ARY_SHUMOKU = { "a", "1", "2", "3" };

        /// <summary>
        /// 性別定義(男女混合＝a、男子＝1、女子＝2)
        /// </summary>
        public static readonly string[] CNST_ARY_SEIBETSU = { "a", "1", "2" };
    }
}

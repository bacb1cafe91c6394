namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// 共通メッセージ定義
    /// </summary>
    class ComMessage
    {
        /// <summary>
        /// 起動中にアプリケーションを起動した場合
        /// </summary>
        public static readonly string CNST_MSG_E0001 = "二重起動はできません。";

        /// <summary>
        /// 自動出力処理中にアプリケーションを起動した場合
        /// </summary>
        public static readonly string CNST_MSG_E0002 = "自動出力は既に開始されています。";

        /// <summary>
        /// 自動出力処理停止中にアプリケーションを起動した場合
        /// </summary>
        public static readonly string CNST_MSG_E0003 = "自動出力は既に停止されています。";

        /// <summary>
        /// 自動出力処理稼働中にメニュー制御部の下記メニューを選択した場合
        /// </summary>
        public static readonly string CNST_MSG_E0004 = "自動出力作動中は実行出来ません。\n" +
                                                       "自動出力を停止してから実行してください。";

        /// <summary>
        /// 出力済みHTMLファイルコピー対象フォルダ無し
        /// </summary>
        public static readonly string CNST_MSG_E0005 = "出力済みHTMLファイルがありません。";
                                                       
        /// <summary>
        /// バージョン情報表示に失敗した
        /// </summary>
        public static readonly string CNST_MSG_E0006 = "バージョン情報の表示に失敗しました。";

        /// <summary>
        /// 全出力メニュー表示に失敗した
        /// </summary>
        public static readonly string CNST_MSG_E0007 = "全出力の表示に失敗しました。";

        /// <summary>
        /// 歴代記録表示に失敗した
        /// </summary>
        public static readonly string CNST_MSG_E0008 = "歴代記録更新の表示に失敗しました。";

        /// <summary>
        /// 設定表示に失敗した
        /// </summary>
        public static readonly string CNST_MSG_E0009 = "設定の表示に失敗しました。";

        /// <summary>
        /// 設定情報読み込みに失敗した
        /// </summary>
        public static readonly string CNST_MSG_E0010 = "設定情報の表示に失敗しました。";

        /// <summary>
        /// 監視間隔ブランクエラー
        /// </summary>
        public static readonly string CNST_MSG_E0011 = "監視間隔を入力してください。";

        /// <summary>
        /// 監視間隔範囲エラー
        /// </summary>
        public static readonly string CNST_MSG_E0012 = "監視間隔は3秒～600秒の範囲を入力してください。";

        /// <summary>
        /// 設定保存ボタンクリック内エラー
        /// </summary>
        public static readonly string CNST_MSG_E0013 = "設定情報の保存に失敗しました。";

        /// <summary>
        /// 自動出力処理ボタンクリック時エラー
        /// </summary>
        public static readonly string CNST_MSG_E0014 = "処理中にエラーが発生しました。";

        /// <summary>
        /// 自動出力処理内エラー
        /// </summary>
        public static readonly string CNST_MSG_E0015 = "自動出力処理中にエラーが発生しました。";

        /// <summary>
        /// 全出力処理内エラー
        /// </summary>
        public static readonly string CNST_MSG_E0016 = "全出力処理中にエラーが発生しました。";

        /// <summary>
        /// 歴代記録更新処理内エラー
        /// </summary>
        public static readonly string CNST_MSG_E0017 = "歴代記録更新処理中にエラーが発生しました。";

        /// <summary>
        /// ログ出力エラー
        /// </summary>
        public static readonly string CNST_MSG_E0018 = "ログ出力時にエラーが発生しました。";

        /// <summary>
        /// 出力先設定と出力先コピー先設定が同一
        /// </summary>
        public static readonly string CNST_MSG_E0019 = "「HTMLファイル出力先フォルダ」と「HTMLファイルコピー先フォルダ」は" +
                                                       "同じフォルダを指定できません。";
        /// <summary>
        /// 開催中の大会が無い
        /// </summary>
        public static readonly string CNST_MSG_E0020 = "開催中の大会がありません。アプリケーションを終了します。";

        /// <summary>
        /// SYVORIAの「FixedConfiguration.xml」「KYOUGIKAI.ini」が無い
        /// </summary>
        public static readonly string CNST_MSG_E0021 = "SYVORIAの「FixedConfiguration.xml」「KYOUGIKAI.ini」がありません。";

        /// <summary>
        /// 5分間出力中
        /// </summary>
        public static readonly string CNST_MSG_E0022 = "5分間出力中だったためコピーを開始できませんでした。";

        /// <summary>
        /// すべての出力対象ファイルを出力完了できなかった（ファイルが削除できないなど）
        /// </summary>
        public static readonly string CNST_MSG_E0023 = "ファイルを全て出力出来ませんでした。\n" +
                                                       "WEBサーバーにアップロード処理を行っている場合は、" +
                                                       "アップロードツールを停止してから本処理を再実行してください。";


        /// <summary>
        /// HTMLファイルのコピーが完了しました。
        /// </summary>
        public static readonly string CNST_MSG_I0001 = "HTMLファイルのコピーが完了しました。";

        /// <summary>
        /// 「コピー完了」
        /// </summary>
        public static readonly string CNST_MSG_I0001_TITLE = "コピー完了";

        /// <summary>
        /// 設定情報を保存しました。
        /// </summary>
        public static readonly string CNST_MSG_I0002 = "設定情報を保存しました。";

        /// <summary>
        /// 「設定保存」
        /// </summary>
        public static readonly string CNST_MSG_I0002_TITLE = "設定保存";

        /// <summary>
        /// ファイル出力を完了しました。
        /// </summary>
        public static readonly string CNST_MSG_I0003 = "ファイル出力を完了しました。";

        public static readonly string CNST_MSG_I0003_TITLE = "出力完了";

        /// <summary>
        /// ファイル出力をキャンセルしました。
        /// </summary>
        public static readonly string CNST_MSG_I0004 = "ファイル出力をキャンセルしました。";

        /// <summary>
        /// Caption paired by name with CNST_MSG_I0004, the cancelled-output notice.
        /// </summary>
        public static readonly string CNST_MSG_I0004_TITLE = "出力キャンセル";


        /// <summary>
        /// 出力を開始しますか？
        /// </summary>
        public static readonly string CNST_MSG_C0001 = "出力処理を開始します。よろしいですか？";

        /// <summary>
        /// 出力開始確認
        /// </summary>
        public static readonly string CNST_MSG_C0001_TITLE = "出力開始確認";

        /// <summary>
        /// 終了しますか？
        /// </summary>
        public static readonly string CNST_MSG_C0002 = "終了します。よろしいですか？\n" +
                                                       "※実行中の処理を終了してからの終了となるため、\n" +
                                                       "　終了するまでに数十秒かかる場合があります。";

        /// <summary>
        /// Caption for CNST_MSG_C0002. ComFunc.ConfirmMessage shows C texts with OK and Cancel and
        /// makes Cancel the default button, so pressing Enter on this prompt does not confirm the
        /// exit.
        /// </summary>
        public static readonly string CNST_MSG_C0002_TITLE = "終了確認";

        /// <summary>
        /// 停止しますか？
        /// </summary>
        public static readonly string CNST_MSG_C0003 = "停止します。よろしいですか？\n" +
                                                       "※実行中の処理を終了してからの停止となるため、\n" +
                                                       "　停止するまでに数十秒かかる場合があります。";

        /// <summary>
        /// Caption for CNST_MSG_C0003, whose text warns that stopping waits for the running work to
        /// finish and may take tens of seconds.
        /// </summary>
        public static readonly string CNST_MSG_C0003_TITLE = "出力停止確認";

        /// <summary>
        /// コピーしますか？
        /// </summary>
        public static readonly string CNST_MSG_C0004 = "出力済みHTMLファイルをコピーします。よろしいですか？";

        /// <summary>
        /// Caption for CNST_MSG_C0004, the prompt before copying output files.
        /// </summary>
        public static readonly string CNST_MSG_C0004_TITLE = "コピー確認";

        /// <summary>
        /// 全HTML出力処理を開始しますか？
        /// </summary>
        public static readonly string CNST_MSG_C0005 = "全HTML出力処理を開始します。よろしいですか？";

        /// <summary>
        /// Holds the same caption text as CNST_MSG_C0001_TITLE and CNST_MSG_C0006_TITLE, so these
        /// three prompts show an identical caption and differ only in their message.
        /// </summary>
        public static readonly string CNST_MSG_C0005_TITLE = "出力開始確認";

        /// <summary>
        /// 歴代記録HTML出力処理を開始しますか？
        /// </summary>
        public static readonly string CNST_MSG_C0006 = "歴代記録HTML出力処理を開始します。よろしいですか？";

        /// <summary>
        /// Same caption text as C0001 and C0005; changing one of these captions does not change the
        /// others, because each field is a separate string.
        /// </summary>
        public static readonly string CNST_MSG_C0006_TITLE = "出力開始確認";
    }
}

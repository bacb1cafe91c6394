/*
 * Appends timestamped lines to a daily log file under ./Log/, named after the tournament's name
 * and the current date. The three public methods add a one-letter kind tag, E for error, O for
 * output or S for operation, and route through OutputLogBase. That method writes only when
 * LogOutput in OPTION_SETTING.ini is "1". A failure while logging is not passed to the caller; it
 * is shown as an error dialog instead.
 */
using System;
using System.IO;

namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// ログ操作クラス
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// ログ出力フォルダパス
        /// </summary>
        private readonly string PStrLogPath = "./Log/";

        /// <summary>
        /// 大会情報格納クラスのインスタンス
        /// </summary>
        private TaikaiInfo PTaikaiInfo;

        /// <summary>
        /// The tournament info is read on every write, so the file name follows whatever name it
        /// returns at that moment.
        /// </summary>
        public Logger(TaikaiInfo p_TaikaiInfo)
        {
            PTaikaiInfo = p_TaikaiInfo;
        }
        
        /// <summary>
        /// ログ出力する
        /// </summary>
        /// <param name="p_strLogFlg">出力ログフラグ</param>
        /// <param name="p_strLog">出力ログ内容</param>
        private void OutputLogBase(string p_strLogFlg, string p_strLog)
        {
            try
            {
                // ログ出力設定
                string _strLogOutput = ComIni.GetIniValue( ComDef.CNST_OPTION_SETTING_PATH,
                                                           "Log",
                                                           "LogOutput"  );
                // ログ出力あり
                if (String.Equals(_strLogOutput, "1")) {

                    // システム日付取得
                    System.DateTime _datDatetime = System.DateTime.Now;
                    // The date part of the file name starts a new file each day; for example, a
                    // tournament named T writes to T_yyyyMMdd.log with the current date filled in.
                    string _strCurrentDate = _datDatetime.ToString("yyyyMMdd");

                    // ファイル名生成
                    string _strFileName = PTaikaiInfo.GetPTaikaimei() + "_"
                                        + _strCurrentDate + ".log";

                    // フォルダ作成と存在チェック
                    if ( !Directory.Exists(PStrLogPath) )
                    {
                        Directory.CreateDirectory(PStrLogPath);
                    }

                    // ログ出力文生成（日時＋ログフラグ＋ログ内容）
                    string _strLogStr = "";
                    // DateTime.ToString() with no format uses the current culture, so the
                    // bracketed timestamp text depends on the machine's regional settings.
                    _strLogStr += "[" + _datDatetime.ToString() + "]";
                    _strLogStr += "[" + p_strLogFlg + "]\t";
                    _strLogStr += p_strLog + "\r\n";
                    
                    // ログ出力
                    using (StreamWriter sw = new StreamWriter(PStrLogPath + _strFileName, true))
                    {
                        // The true argument opens the file in append mode, so earlier entries are
                        // kept and the file is created if it does not exist.
                        sw.Write(_strLogStr);
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// エラーログ出力メソッド
        /// </summary>
        /// <param name="p_strLog">エラーログ情報</param>
        /// <param name="p_expOutputError">エラー情報</param>
        public void ErrorLog(string p_strLog, Exception p_expOutputError = null)
        {
            try
            {
                string _strErrorLog = p_strLog;

                // 例外があった場合はエラーメッセージ、スタックトレースを付加する
                if (p_expOutputError != null)
                {
                    _strErrorLog += "\r\n\t\t" + p_expOutputError.Message;
                    // Line breaks in the stack trace become tabs, so the message and trace add
                    // only two extra lines to the entry.
                    _strErrorLog += "\r\n\t\t" + p_expOutputError.StackTrace.Replace( System.Environment.NewLine,
                                                                                      "\t" );
                }

                OutputLogBase("E", _strErrorLog);
            }
            catch (System.Exception)
            {
                // Failures inside logging, such as an unwritable folder, are shown as a dialog and
                // go no further, so a caller's flow is not interrupted by a logging error.
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0018);
            }
        }
        /// <summary>
        /// アウトプットログ出力メソッド
        /// </summary>
        /// <param name="p_strLog">出力ログ情報</param>
        public void OutputLog(string p_strLog)
        {
            try
            {
                OutputLogBase("O", p_strLog);
            }
            catch(System.Exception)
            {
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0018);
            }
        }

        /// <summary>
        /// 操作ログ出力メソッド
        /// </summary>
        /// <param name="p_strLog">操作ログ情報</param>
        public void OperationLog(string p_strLog)
        {
            try
            {
                // The ■ prefix sets operation entries apart from the others within the same file.
                OutputLogBase("S", "■" + p_strLog);
            }
            catch (System.Exception)
            {
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0018);
            }
        }
    }
}

/*
 * Writes the tournament name, period and PoweredBy settings to Taikai.json. OutputJson sets the
 * progress label, fills a Hashtable from TaikaiInfo and the option settings file, and hands it to
 * ComFunc.OutputJson. Any failure is logged and rethrown to the caller, and the finally block logs
 * the end and passes 2 to the progress delegate whether the write succeeded or not.
 */
using DRANERIO.DRANERIO.Module;
using System;
using System.Collections;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// 大会情報クラス
    /// </summary>
    public class JsonTaikai
    {
        /// <summary>
        /// プログレスバーセットデリゲート
        /// </summary>
        /// <param name="p_intProgress">プログレスバーの進捗</param>
        public delegate void DelSetPgbOutput(int p_intProgress);

        /// <summary>
        /// ラベルの出力ファイル名セットデリゲート
        /// </summary>
        /// <param name="p_strFileName">処理開始時の出力ファイル名</param>
        public delegate void DelSetLblOutputFile(string p_strFileName);

        /// <summary>
        /// ログ出力クラス
        /// </summary>
        private Module.Logger PLogOutput;

        /// <summary>
        /// 生成処理
        /// </summary>
        /// <param name="p_LogOutput">ログ出力クラス</param>
        public JsonTaikai(ref Module.Logger p_LogOutput)
        {
            // Keeps the caller's logger; every log line in OutputJson goes through it, so a null
            // logger makes the method throw.
            this.PLogOutput = p_LogOutput;
        }


        /// <summary>
        /// 出力する
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報クラス</param>
        /// <param name="p_bolForcedFlg">常に更新するか True：常に更新、False：変更箇所のみ更新</param>
        public void OutputJson(Module.TaikaiInfo p_TaikaiInfo, DelSetPgbOutput p_pgbOutputTask, DelSetLblOutputFile p_pgbOutputFileTask, bool p_bolForcedFlg = false)
        {
            // The label is set inside the try, so a failing label delegate is logged as an error
            // like any other failure, and the progress step in finally still runs.
            try
            {
                // ラベルの出力ファイルを『大会情報』にセット
                p_pgbOutputFileTask.Invoke("『大会情報』出力中");

                // ログ出力
                this.PLogOutput.OutputLog("「大会情報」\t出力開始");

                // Its keys become the entries of Taikai.json; each key is added once, since
                // Hashtable.Add throws on a repeated key.
                Hashtable htbTaikai = new Hashtable();

                try
                {
                    // 大会名
                    htbTaikai.Add("TaikaiMei", p_TaikaiInfo.GetPTaikaimei());
                    // 期間
                    htbTaikai.Add("Kikan", p_TaikaiInfo.GetPKikan());
                    // 大会名と期間 HTML側で結合するように指示されているが、HTML側ではTaikaiＭｅｉと増えKikiが別々に来ると判断できないため対処する
                    htbTaikai.Add("TaikaiMeiKikan", p_TaikaiInfo.GetPTaikaimei() + "　" + p_TaikaiInfo.GetPKikan());
                    // PoweredByテキスト
                    htbTaikai.Add("PoweredByText", Module.ComIni.GetIniValue(Module.ComDef.CNST_OPTION_SETTING_PATH, "Html", "PoweredByText"));
                    // PoweredBy色
                    htbTaikai.Add("PoweredByColor", Module.ComIni.GetIniValue(Module.ComDef.CNST_OPTION_SETTING_PATH, "Html", "PoweredByColor"));
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                try
                {
                    //ファイル出力
                    Module.ComFunc.OutputJson(htbTaikai, null, "Taikai.json", p_bolForcedFlg);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // ログ出力
                this.PLogOutput.OutputLog("「大会情報」\tエラー無");
            }
            catch (Exception ex)
            {
                // エラーログ出力
                this.PLogOutput.ErrorLog("「大会情報」\tエラー有", ex);
                // 呼び出し元で処理してもらうため、キャッチしたエラーをスローする
                throw (ex);
            }
            finally
            {
                // ログ出力
                this.PLogOutput.OutputLog("「大会情報」\t出力終了");

                // プログレスバー値セット
                p_pgbOutputTask.Invoke(2);
            }
        }


    }
}

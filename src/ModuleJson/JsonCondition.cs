/*
 * Builds the condition JSON for one meet and places its HTML page beside it. OutputJson shows a
 * label message, logs the start, and calls GetData, which reads the list of dates from one stored
 * procedure and then, for each date, that date's condition rows from a second. GetData returns a
 * Hashtable whose ConditionInfo table has one row per date, and each of those rows carries its own
 * nested ConditionList table. OutputJson writes that Hashtable to condition/Condition.json and
 * copies the HTML template. The progress delegate is advanced by 2 in the finally block whether
 * the run succeeded or failed.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO.ModuleJson
{
    //==========================================================================
    /// <summary>
    /// 「コンディション」
    /// </summary>
    //==========================================================================
    public class JsonCondition
    {
        // **********************************************************************
        // ==============================================================
        /// <summary>Logger用クラスの宣言</summary>
        private Logger PLogOutput;

        // プログレスバーを進行させるための変数
        public delegate void DelSetPgbOutput(int p_intProgress);
        // ラベルにメッセージを表示する
        public delegate void DelSetLblOutputFile(string p_strFileName);
        //==========================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p_LogOutput">Logger用クラス</param>
        //==========================================================================
        public JsonCondition(ref Logger p_LogOutput)
        {
            // Keeps the caller's Logger; OutputJson writes its start, success, error and end
            // entries through it.
            PLogOutput = p_LogOutput;
        }
        //==========================================================================
        /// <summary>
        /// 「コンディション」
        /// 対象となるJSONファイルを作成する
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報</param>
        /// <param name="p_pgbOutputTask">プログレスバー遷移イベント</param>
        /// <param name="p_pgbOutputFileTask">プログレスバー表示イベント</param>
        /// <param name="p_bolForcedFlg">強制出力フラグ</param>
        //==========================================================================
        public void OutputJson(
            TaikaiInfo p_TaikaiInfo,
            DelSetPgbOutput p_pgbOutputTask,
            DelSetLblOutputFile p_pgbOutputFileTask,
            Boolean p_bolForcedFlg = false)
        {
            // Any exception from GetData, the JSON write or the copy reaches the outer catch, is
            // written with ErrorLog and rethrown, so the caller still sees the failure.
            try
            {
                // プログレスバーに出力中を表示
                p_pgbOutputFileTask("『コンディション』出力中");

                PLogOutput.OutputLog("「コンディション」" + "\t" + "出力開始");

                // 出力するJSONデータの生成
                Hashtable htbJsonParam = GetData(p_TaikaiInfo);

                // 出力実行
                try
                {
                    // Writes the Hashtable built by GetData as Condition.json in the condition/
                    // folder, passing the forced flag through unchanged.
                    ComFunc.OutputJson(htbJsonParam,
                                       "condition/",
                                       "Condition.json",
                                       p_bolForcedFlg);

                    // The HTML template is copied only after the JSON write returned without
                    // throwing; it goes to the same condition/ folder under the path from
                    // ComFunc.GetPathSHtml.
                    ComFunc.FileCopy(
                                       ComDef.CNST_PATH_BASE_HTML + "Condition/Condition.html",
                                       ComFunc.GetPathSHtml() + "condition/Condition.html",
                                       p_bolForcedFlg
                                      );
                }
                catch (Exception e)
                {
                    // Rethrown to the outer catch, which logs it as an error before passing it on.
                    throw e;
                }

                // 正常終了を出力
                PLogOutput.OutputLog("「コンディション」" + "\t" + "エラー無");
            }
            catch (Exception err)
            {
                PLogOutput.ErrorLog("「コンディション」" + "\t" + "エラー有", err);
                throw err;
            }
            finally
            {
                // Runs on success and on failure, so the end entry is always logged and the
                // progress step of 2 is always reported.
                PLogOutput.OutputLog("「コンディション」" + "\t" + "出力終了");

                // プログレスバーの更新
                p_pgbOutputTask(2);
            }
        }
        // **********************************************************************
        /// <summary>
        /// 出力内容作成
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報</param>
        //==========================================================================
        public Hashtable GetData(TaikaiInfo p_TaikaiInfo)
        {
            // コンディションの内容を格納するためのハッシュ
            Hashtable htbCondition = new Hashtable();

            // The catch below only rethrows; the using block disposes the connection on both the
            // normal and the exception path.
            try
            {
                // データベース接続
                using (SqlConnection cnDb = new SqlConnection(ComFunc.GetConnectionString()))
                {
                    // DB接続開始
                    cnDb.Open();

                    // ==============================
                    // コンディション日付の取得
                    // ==============================
                    DataTable dtbConditionList = null;
                    // First query: ConditionCount, filtered by the meet number, yields the dates
                    // to report; only its HIDUKE column is read below.
                    SqlCommand cmdDb = cnDb.CreateCommand();
                    cmdDb.CommandType = CommandType.StoredProcedure;
                    cmdDb.CommandText = "ConditionCount";
                    cmdDb.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                    DataTable dtbRowDate = new DataTable();
                    SqlDataAdapter adapter = new SqlDataAdapter(cmdDb);
                    adapter.Fill(dtbRowDate);

                    // ==========================
                    // 開催日付を格納するテーブル
                    // ==========================
                    DataTable dtbKaisaiHiduke = new DataTable("ConditionInfo");
                    // Each date row holds the date as a string and, in ConditionList, a whole
                    // DataTable, which gives the nested date-then-conditions shape of the output.
                    dtbKaisaiHiduke.Columns.Add("Hizuke", typeof(string));
                    dtbKaisaiHiduke.Columns.Add("ConditionList", typeof(DataTable));

                    // The table is stored in the Hashtable before any row exists; rows added later
                    // are visible through the same reference, and with no dates it stays empty.
                    htbCondition.Add("ConditionInfo", dtbKaisaiHiduke);

                    DataRow drKaisaiHiduke;

                    foreach (DataRow drDate in dtbRowDate.Rows)
                    {
                        // A fresh table per date keeps each date's condition rows apart; reusing
                        // one table would put every row under every date.
                        dtbConditionList = new DataTable("ConditionList");
                        dtbConditionList.Columns.Add("Jikoku", typeof(string));
                        dtbConditionList.Columns.Add("Tenki", typeof(string));
                        dtbConditionList.Columns.Add("Kion", typeof(string));
                        dtbConditionList.Columns.Add("Shitsudo", typeof(string));
                        dtbConditionList.Columns.Add("Fusoku", typeof(string));
                        dtbConditionList.Columns.Add("Fuko", typeof(string));
                        dtbConditionList.Columns.Add("Basho", typeof(string));

                        // The row is added first and filled after; the values still land in the
                        // table because this row object is the one already in Rows.
                        drKaisaiHiduke = dtbKaisaiHiduke.NewRow();
                        dtbKaisaiHiduke.Rows.Add(drKaisaiHiduke);

                        drKaisaiHiduke["Hizuke"] = drDate["HIDUKE"];
                        drKaisaiHiduke["ConditionList"] = dtbConditionList;

                        // ==========================
                        // 各日付のコンディション
                        // ==========================
                        SqlCommand cmdDbBasho = cnDb.CreateCommand();
                        cmdDbBasho.CommandType = CommandType.StoredProcedure;
                        cmdDbBasho.CommandText = "ConditionList";
                        cmdDbBasho.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        // Second query, run once per date: the date value from the first result
                        // filters ConditionList, so three dates mean four stored-procedure calls
                        // in total.
                        cmdDbBasho.Parameters.AddWithValue("@HIDUKE", drDate["HIDUKE"]);

                        DataTable dtbBasho = new DataTable();
                        SqlDataAdapter adapterBasho = new SqlDataAdapter(cmdDbBasho);
                        adapterBasho.Fill(dtbBasho);

                        // 各日付のコンディションを追加
                        foreach (DataRow drBasho in dtbBasho.Rows)
                        {
                            // Copies the seven source columns into the output names; the source
                            // spellings SITUDO and BASYO map to Shitsudo and Basho.
                            DataRow drCondition = dtbConditionList.NewRow();
                            drCondition["Jikoku"] = drBasho["JIKOKU"];
                            drCondition["Tenki"] = drBasho["TENKI"];
                            drCondition["Kion"] = drBasho["KION"];
                            drCondition["Shitsudo"] = drBasho["SITUDO"];
                            drCondition["Fusoku"] = drBasho["FUSOKU"];
                            drCondition["Fuko"] = drBasho["FUKO"];
                            drCondition["Basho"] = drBasho["BASYO"];

                            dtbConditionList.Rows.Add(drCondition);
                        }
                    }
                }

                // Returns the Hashtable with its single key ConditionInfo, even when no dates were
                // found.
                return htbCondition;
            }
            catch (Exception err)
            {
                throw err;
            }

        }
        // **********************************************************************

    }
}

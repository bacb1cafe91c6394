/*
 * Produces the combined-event summary page and, from it, one detail page per event. OutputJson
 * calls GetData to build the KonseiShukeiList table, then for each row with a link calls
 * OutputResult, which hands that row's Details string to JsonKonseiResult. A failing event is
 * logged and flagged while the rest continue, and cancellation is checked after each event. If not
 * cancelled, the list JSON and layout are written and a copy of the hashtable is stored on
 * TaikaiInfo; a flagged detail error is then raised as one exception at the end. Progress is
 * reported as 10 after the detail pass and 5 after the list output.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// 混成集計
    /// </summary>
    public class JsonKonseiShukei
    {
        //ログ出力クラス
        private Module.Logger PLogOutput;

        /// <summary>
        /// メッセージ出力処理
        /// </summary>
        /// <param name="p_strFileName">出力ファイル名</param>
        public delegate void DelSetLblOutputFile(string p_strFileName);
        /// <summary>
        /// 進捗情報設定処理
        /// </summary>
        /// <param name="p_intProgress">出力する進捗</param>
        public delegate void DelSetPgbOutput(int p_intProgress);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p_LogOutput">ログ出力クラスのポインタ</param>
        public JsonKonseiShukei(
            ref Module.Logger p_LogOutput)
        {
            // 受け取ったアドレスをグローバルに格納
            this.PLogOutput = p_LogOutput;
        }
        /// <summary>
        /// The label delegate is called once before the detail pass; the progress delegate receives
        /// 10 and then 5.
        /// </summary>
        public void OutputJson(
            ref Module.TaikaiInfo p_TaikaiInfo,
            Module.CommentInfo p_CommentInfo,
            DelSetPgbOutput p_pgbOutputTask,
            DelSetLblOutputFile p_pgbOutputFileTask,
            CancellationTokenSource p_ctsOutput,
            bool p_bolForcedFlg = false)
        {
            try
            {
                this.PLogOutput.OutputLog("「混成集計」\t出力開始");

                // Set by any failing detail page; it does not stop the loop, but it turns the
                // whole run into an exception after the list has been written.
                bool bolDetailErr = false;

                //1回のみ
                for (int index = 0; index < 1; index++)
                {
                    // 種目のデータ取得
                    Hashtable htbShukei = this.GetData(p_TaikaiInfo);

                    // 実処理

                    p_pgbOutputFileTask("『混成集計』出力中");

                    try
                    {
                        // 一覧のHTML出力

                        DataTable table_KonseiShukeiList = (DataTable)htbShukei["KonseiShukeiList"];
                        // Each row is one event from GetData; rows with an empty Link (status 未集計)
                        // get no detail page.
                        foreach (DataRow row_KonseiShukeiList in table_KonseiShukeiList.Rows)
                        {
                            // The per-row try keeps one bad event from stopping the others; the
                            // error log names the event by its Details string.
                            try
                            {
                                // 詳細のHTML出力 (none for an event without a link)
                                if (!string.IsNullOrEmpty(row_KonseiShukeiList["Link"].ToString()))
                                this.OutputResult(p_TaikaiInfo, p_CommentInfo, row_KonseiShukeiList["Details"].ToString(), p_bolForcedFlg);

                            }
                            catch (Exception exc)
                            {
                                this.PLogOutput.ErrorLog("「混成集計」\t詳細エラー有[" + row_KonseiShukeiList["Details"].ToString() + "]", exc);
                                bolDetailErr = true;
                            }

                            // Checked after each event, so cancellation takes effect between
                            // events, not inside one.
                            if (p_ctsOutput.IsCancellationRequested)
                            {
                                break;
                            }
                        }

                        if (!bolDetailErr)
                        {
                            this.PLogOutput.OutputLog("「混成集計」\t詳細エラー無");
                        }

                        // Breaking here also leaves the once-only for loop, so a cancelled run
                        // writes no list JSON or layout and does not update TaikaiInfo; the
                        // finally above still reports 10.
                        if (p_ctsOutput.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                    finally
                    {
                        // プログレスバーの更新
                        p_pgbOutputTask(10);
                    }

                    try
                    {
                        // 種目JSON一覧の書き込み
                        string strDir = "konseishukei/";
                        // Writes konseishukei/KonseiShukei.json with its layout beside it;
                        // TaikaiInfo then gets a Hashtable.Clone, which is shallow, so it holds
                        // the same KonseiShukeiList DataTable that was just written.
                        Module.ComFunc.OutputJson(htbShukei, strDir, "KonseiShukei.json", p_bolForcedFlg);

                        // レイアウトファイルをコピー
                        Module.ComFunc.FileCopy(Module.ComDef.CNST_PATH_BASE_HTML + "KonseiShukei/KonseiShukei.html", Module.ComFunc.GetPathSHtml() + strDir + "KonseiShukei.html", p_bolForcedFlg);

                        //大会情報のプロパティに種目JSON一覧をセットする
                        p_TaikaiInfo.SetHtbKonsei((Hashtable)htbShukei.Clone());

                        this.PLogOutput.OutputLog("「混成集計」\t一覧エラー無");
                    }
                    catch (Exception exc)
                    {
                        throw exc;
                    }
                    finally
                    {
                        // プログレスバーの更新
                        p_pgbOutputTask(5);
                    }
                }

                if (bolDetailErr)
                {
                    // Raised after the list output, so a run with detail errors still leaves an
                    // updated list page; the outer catch logs it and passes it on.
                    throw new Exception("詳細出力時にエラーがありました。");
                }
            }
            catch (Exception exc)
            {
                // Every exception, including the detail-error one above, is logged here before
                // going to the caller; the finally writes the end log line in all cases.
                this.PLogOutput.ErrorLog("「混成集計」\tエラー有", exc);
                throw exc;
            }
            finally
            {
                this.PLogOutput.OutputLog("「混成集計」\t出力終了");
            }
        }
        /// <summary>
        /// 種目のデータを取得します。
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報クラスのポインタ</param>
        public Hashtable GetData(Module.TaikaiInfo p_TaikaiInfo)
        {
            // Holds a single key, "KonseiShukeiList", mapped to a DataTable with one row per event
            // returned by KonseiKyogi.
            Hashtable htbRet = new Hashtable();

            try
            {
                // データベース接続情報を取得する。
                using (SqlConnection cnDb = new SqlConnection(Module.ComFunc.GetConnectionString()))
                {
                    // データベース接続を開く。
                    cnDb.Open();

                    // SQLコマンドを作成
                    SqlCommand cmDb_KonseiKyogi = cnDb.CreateCommand();
                    cmDb_KonseiKyogi.CommandType = CommandType.StoredProcedure;
                    cmDb_KonseiKyogi.CommandText = "KonseiKyogi";

                    // パラメータを設定(検索条件を設定)
                    cmDb_KonseiKyogi.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());

                    // データテーブルを作成
                    DataTable table_KonseiKyogi = new DataTable();
                    SqlDataAdapter sda_KonseiKyogi = new SqlDataAdapter(cmDb_KonseiKyogi);
                    sda_KonseiKyogi.Fill(table_KonseiKyogi);

                    //種目データ一覧の作成
                    DataTable table_KonseiShukeiList = new DataTable("KonseiShukeiList");
                    table_KonseiShukeiList.Columns.Add("KyogiMei", typeof(string));
                    table_KonseiShukeiList.Columns.Add("Link", typeof(string));
                    table_KonseiShukeiList.Columns.Add("Details", typeof(string));
                    table_KonseiShukeiList.Columns.Add("Status", typeof(string));
                    htbRet.Add("KonseiShukeiList", table_KonseiShukeiList);

                    // データの内容分ループ
                    foreach (DataRow row_KonseiKyogi in table_KonseiKyogi.Rows)
                    {
                        // 行を追加
                        DataRow newRow_KonseiShukeiList = table_KonseiShukeiList.NewRow();
                        // The row is added before its fields are set; the assignments at the end
                        // still reach it because the table holds the same DataRow object.
                        table_KonseiShukeiList.Rows.Add(newRow_KonseiShukeiList);

                        // 各項目を格納
                        string KyogiMei = Module.ComFunc.CutKyogiMei(row_KonseiKyogi["KYOGIMEI"].ToString());
                        // Details is the taikai number and event number joined by "-", e.g.
                        // "7-12"; JsonKonseiResult reads the part at index 1 as its event number.
                        string Details = p_TaikaiInfo.GetPTaikaino() + "-" + row_KonseiKyogi["KYOGINO"].ToString();
                        // Relative to konseishukei/, where the list layout is copied:
                        // "./details/7-12_KonseiResult.html" is the file JsonKonseiResult writes
                        // for details "7-12".
                        string Link = "./details/" + Details + "_KonseiResult.html";
                        string Status = "";

                        // Across all sub-events, bolKanryou is set when any sub-event is tallied
                        // and bolMikan when any is not.
                        bool bolKanryou = false;
                        bool bolMikan = false;

                        // SQLコマンドを作成
                        SqlCommand cmDb_KonseiSyumoku = cnDb.CreateCommand();
                        cmDb_KonseiSyumoku.CommandType = CommandType.StoredProcedure;
                        cmDb_KonseiSyumoku.CommandText = "KonseiSyumoku";

                        // パラメータを設定(検索条件を設定)
                        cmDb_KonseiSyumoku.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        cmDb_KonseiSyumoku.Parameters.AddWithValue("@KYOGINO", row_KonseiKyogi["KYOGINO"].ToString());

                        // データテーブルを作成
                        DataTable table_KonseiSyumoku = new DataTable();
                        SqlDataAdapter sda_KonseiSyumoku = new SqlDataAdapter(cmDb_KonseiSyumoku);
                        sda_KonseiSyumoku.Fill(table_KonseiSyumoku);

                        // データの内容分ループ
                        foreach (DataRow row_KonseiSyumoku in table_KonseiSyumoku.Rows)
                        {
                            // SQLコマンドを作成
                            SqlCommand cmDb_KonseiSyukei = cnDb.CreateCommand();
                            cmDb_KonseiSyukei.CommandType = CommandType.StoredProcedure;
                            cmDb_KonseiSyukei.CommandText = "KonseiSyukei";

                            // パラメータを設定(検索条件を設定)
                            cmDb_KonseiSyukei.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            cmDb_KonseiSyukei.Parameters.AddWithValue("@KYOGINO", row_KonseiKyogi["KYOGINO"].ToString());
                            cmDb_KonseiSyukei.Parameters.AddWithValue("@SYUMOKUNO", row_KonseiSyumoku["SYUMOKUNO"].ToString());
                            cmDb_KonseiSyukei.Parameters.AddWithValue("@SYUMOKUKUBUN", row_KonseiSyumoku["SYUMOKUKUBUN"].ToString());

                            // データテーブルを作成
                            DataTable table_KonseiSyukei = new DataTable();
                            SqlDataAdapter sda_KonseiSyukei = new SqlDataAdapter(cmDb_KonseiSyukei);
                            sda_KonseiSyukei.Fill(table_KonseiSyukei);

                            // A sub-event counts as tallied when KonseiSyukei returns rows and at
                            // least one has TOKUTENFLG "1" or "0"; no rows, or only other flags
                            // including empty, count as not tallied.
                            if (table_KonseiSyukei.Rows.Count > 0)
                            {
                                bool bolToku = false;

                                // 各項目を格納
                                foreach (DataRow row_KonseiSyukei in table_KonseiSyukei.Rows)
                                {
                                    if (String.Equals(row_KonseiSyukei["TOKUTENFLG"].ToString(), "1")
                                        || String.Equals(row_KonseiSyukei["TOKUTENFLG"].ToString(), "0"))
                                    {
                                        bolToku = true;
                                        break;
                                    }
                                }

                                if (bolToku)
                                {
                                    bolKanryou = true;
                                }
                                else
                                {
                                    bolMikan = true;
                                }
                            }
                            else
                            {
                                bolMikan = true;
                            }
                        }

                        // Example: three sub-events, two tallied and one with no rows, set both
                        // flags and give 集計中; all three tallied gives 集計済; none tallied gives 未集計
                        // and clears Link.
                        if (bolKanryou
                            && bolMikan == false)
                        {
                            //集計済
                            Status = "集計済";
                        }
                        else if (bolKanryou == false
                            && bolMikan != false)
                        {
                            //未集計
                            Status = "未集計";
                            // An empty Link makes OutputJson skip the detail page for this event.
                            Link = "";
                        }
                        else if (bolKanryou)
                        {
                            if (bolMikan)
                            {
                                //集計中
                                Status = "集計中";
                            }
                        }

                        // データ追加
                        newRow_KonseiShukeiList["KyogiMei"] = KyogiMei;
                        // An event with no sub-events sets neither flag, so Status stays "" while
                        // Link keeps its value and the detail page is still written.
                        newRow_KonseiShukeiList["Link"] = Link;
                        newRow_KonseiShukeiList["Details"] = Details;
                        newRow_KonseiShukeiList["Status"] = Status;
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }

            return htbRet;
        }

        /// <summary>
        /// 種目情報のHTMLを出力します。
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報クラスのポインタ</param>
        /// <param name="p_strDetails">出力対象の詳細</param>
        /// <param name="p_bolForcedFlg">強制JSON出力フラグ</param>
        public void OutputResult(
            Module.TaikaiInfo p_TaikaiInfo,
            Module.CommentInfo p_CommentInfo,
            string p_strDetails,
            bool p_bolForcedFlg = false)
        {

            try
            {
                // JSON出力クラス
                JsonKonseiResult clsJsonKonseiResult
                    = new JsonKonseiResult(
                        ref this.PLogOutput);

                // A new JsonKonseiResult is created per call and shares this instance's logger;
                // any error goes back to OutputJson's per-row catch.
                clsJsonKonseiResult.OutputJson(
                    p_TaikaiInfo,
                    p_CommentInfo,
                    p_strDetails,
                    p_bolForcedFlg);

            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
    }
}

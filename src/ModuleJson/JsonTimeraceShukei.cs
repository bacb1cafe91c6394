/*
 * Builds the time-race aggregate list for a meet, writes a detail page for each aggregated event,
 * then writes the list itself. GetData queries every event and assigns it a status and a details
 * key, and sets a link only for aggregated events. OutputJson hands each linked key to
 * OutputResult, which parses the key and runs the team list A or B writer. The list JSON and its
 * HTML page are written after the details. A copy of the list hash is then stored in TaikaiInfo.
 * Detail failures are collected, cancellation is checked after each event, and progress is
 * reported after each phase.
 */
using DRANERIO.DRANERIO.Module;
using System;
using System.Collections;
using System.Threading;
using System.Data;
using System.Data.SqlClient;

namespace DRANERIO.DRANERIO.ModuleJson
{
    public class JsonTimeraceShukei
    {
        #region　変数宣言
        private Logger PLogOutput;
        #endregion

        #region　構築子/解放子　コンストラクタ/デストラクタ
        public JsonTimeraceShukei(ref Logger p_LogOutput)
        {
            PLogOutput = p_LogOutput;
        }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// JsonOutput
        /// </summary>
        /// <param name="p_TaikaiInfo"></param>
        /// <param name="p_CommentInfo"></param>
        /// <param name="p_pgbOutputTask"></param>
        /// <param name="p_pgbOutputFileTask"></param>
        /// <param name="p_ctsOutput"></param>
        /// <param name="p_bolForcedFlg"></param>
        public void OutputJson(ref TaikaiInfo p_TaikaiInfo, CommentInfo p_CommentInfo, DelSetPgbOutput p_pgbOutputTask, DelSetLblOutputFile p_pgbOutputFileTask, CancellationTokenSource p_ctsOutput, bool p_bolForcedFlg = false)
        {
            try
            {
                this.PLogOutput.OutputLog("「タイムレース集計」\t出力開始");

                bool bolError = false;
                // The body runs once; the cancellation break leaves it and skips the list-writing
                // region, while the bolError check after the loop still runs.
                for (int i = 0; i < 1; i++)
                {
                    // GetData runs before the label callback, so a database failure here reaches
                    // the outer catch before the 出力中 label is shown.
                    Hashtable htbTimeraceShukeiList = GetData(p_TaikaiInfo);

                    #region 詳細書き出し

                    p_pgbOutputFileTask("『タイムレース集計』出力中");

                    try
                    {
                        // GetData always adds this table under this key before reading rows, so
                        // the cast finds it even when there are no events.
                        DataTable dtbShukei = (DataTable)htbTimeraceShukeiList["TimeraceShukeiList"];
                        foreach (DataRow i_dtrShukei in dtbShukei.Rows)
                        {
                            // A failing event is logged and flagged, and the remaining events
                            // still run. The method throws after the list has been written. An
                            // event without a link (未集計, 未確定) gets no detail page.
                            try
                            {
                                if (!string.IsNullOrEmpty(i_dtrShukei["Link"].ToString()))
                                this.OutputResult(p_TaikaiInfo, p_CommentInfo, i_dtrShukei["Details"].ToString(), p_bolForcedFlg);

                            }
                            catch (System.Exception ex)
                            {
                                PLogOutput.ErrorLog("「タイムレース集計」\t詳細エラー有[" + i_dtrShukei["Details"].ToString() + "]", ex);
                                bolError = true;
                            }

                            // Checked after each event, so the event already in progress finishes
                            // before the loop stops.
                            if (p_ctsOutput.IsCancellationRequested)
                            {
                                break;
                            }
                        }

                        if (bolError == false)
                        {
                            this.PLogOutput.OutputLog("「タイムレース集計」\t詳細エラー無");
                        }

                        // On cancellation this leaves the for loop after the finally below reports
                        // 10, so the list JSON, HTML copy and TaikaiInfo update are all skipped.
                        if (p_ctsOutput.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Reported whether the detail phase succeeded, failed or was cancelled.
                        p_pgbOutputTask(10);
                    }

                    #endregion

                    #region 一覧書き出し

                    try
                    {
                        string strLinkPath = "timeraceshukei/";
                        //情報をjson書き出し
                        ComFunc.OutputJson(htbTimeraceShukeiList, strLinkPath, "TimeraceShukei.json", p_bolForcedFlg);
                        //htmlをコピー
                        ComFunc.FileCopy(ComDef.CNST_PATH_BASE_HTML + "TimeraceShukei/TimeraceShukei.html", ComFunc.GetPathSHtml() + strLinkPath + "TimeraceShukei.html", p_bolForcedFlg);

                        // Hashtable.Clone is shallow, so TaikaiInfo gets its own hash but shares
                        // the same DataTable instance with the one just written.
                        p_TaikaiInfo.SetHtbTimerace((Hashtable)htbTimeraceShukeiList.Clone());

                        this.PLogOutput.OutputLog("「タイムレース集計」\t一覧エラー無");
                    }
                    catch (System.Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Reported after the list phase whether it succeeded or threw.
                        p_pgbOutputTask(5);
                    }

                    #endregion
                }

                // Reached after the list phase; the outer catch logs this as エラー有 and rethrows it
                // to the caller.
                if(bolError)
                {
                    throw new Exception("詳細出力時にエラーがありました。");
                }
            }
            catch (System.Exception ex)
            {
                PLogOutput.ErrorLog("「タイムレース集計」\tエラー有", ex);
                throw ex;
            }
            finally
            {
                // Logged on every path, including cancellation and errors.
                this.PLogOutput.OutputLog("「タイムレース集計」\t出力終了");
            }

        }

        /// <summary>
        /// Runs one TimeraceList query, then for each event a TimeraceSyukeiCount query. Only for
        /// events not yet aggregated, it also runs a StatusKyogiflg query. All queries share one
        /// open connection. Returns a hash whose single key, TimeraceShukeiList, holds a table with
        /// one row per event in query order.
        /// </summary>
        public Hashtable GetData(TaikaiInfo p_TaikaiInfo)
        {
            Hashtable htbReturn = new Hashtable();

            try
            {
                using (SqlConnection objConn = new SqlConnection(ComFunc.GetConnectionString()))
                {
                    objConn.Open();

                    //トラック競技
                    SqlCommand objCommand = objConn.CreateCommand();
                    objCommand.CommandType = CommandType.StoredProcedure;
                    objCommand.CommandText = "TimeraceList";
                    objCommand.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                    DataTable dtb = new DataTable();
                    SqlDataAdapter objAdapter = new SqlDataAdapter(objCommand);
                    objAdapter.Fill(dtb);

                    // The table is named the same as its hash key.
                    DataTable dtbShukei = new DataTable("TimeraceShukeiList");
                    dtbShukei.Columns.Add("KyogiMei", typeof(string));
                    dtbShukei.Columns.Add("Link", typeof(string));
                    dtbShukei.Columns.Add("Details", typeof(string));
                    dtbShukei.Columns.Add("Status", typeof(string));
                    htbReturn.Add("TimeraceShukeiList", dtbShukei);

                    foreach (DataRow row in dtb.Rows)
                    {
                        DataRow rowShukei = dtbShukei.NewRow();
                        // The row is added empty and filled in place by the assignments at the end
                        // of this iteration.
                        dtbShukei.Rows.Add(rowShukei);

                        string strKyogiMei = ComFunc.CutKyogiMei(row["KYOGIMEI"].ToString());
                        // Example: meet 5 with KYOGINO 12, SUBNO 1, ROUNDNO 2, SYUMOKUKUBUN 4 and
                        // KIROKUKUBUN 1 gives "5-12-1-2-4-1". OutputResult reads the fifth part as
                        // SYUMOKUKUBUN, so this order must stay in step with it.
                        string strDetails = p_TaikaiInfo.GetPTaikaino() + "-" + row["KYOGINO"].ToString() + "-" + row["SUBNO"].ToString() + "-" + row["ROUNDNO"].ToString() 
                            + "-" + row["SYUMOKUKUBUN"].ToString() + "-" + row["KIROKUKUBUN"].ToString() ;
                        string strLink = "";
                        // Continuing the example, SYUMOKUKUBUN 4 gives
                        // ./details/5-12-1-2-4-1_TimeraceTeamListB.html, and any other value gives
                        // the A page. OutputResult uses the same test to pick its writer.
                        if (("4").Equals(row["SYUMOKUKUBUN"].ToString()))
                        {
                            strLink = "./details/" + strDetails + "_TimeraceTeamListB.html";
                        }
                        else
                        {
                            strLink = "./details/" + strDetails + "_TimeraceTeamListA.html";
                        }

                        string strStatus = "";

                        //集計済み判断
                        SqlCommand objCommandSyukeiCount = objConn.CreateCommand();
                        objCommandSyukeiCount.CommandType = CommandType.StoredProcedure;
                        objCommandSyukeiCount.CommandText = "TimeraceSyukeiCount";
                        objCommandSyukeiCount.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        objCommandSyukeiCount.Parameters.AddWithValue("@KYOGINO", row["KYOGINO"].ToString());
                        DataTable dtbSyukeiCount = new DataTable();
                        SqlDataAdapter objAdapterSyukeiCount = new SqlDataAdapter(objCommandSyukeiCount);
                        objAdapterSyukeiCount.Fill(dtbSyukeiCount);

                        // 集計済 needs a first row whose cnt parses above 0, and an empty result
                        // counts as not aggregated. A non-numeric cnt makes int.Parse throw out of
                        // GetData.
                        if (dtbSyukeiCount.Rows.Count > 0 && int.Parse(dtbSyukeiCount.Rows[0]["cnt"].ToString()) > 0)
                        {
                            strStatus = "集計済";
                        }
                        else
                        {
                            //未集計判断
                            strStatus = "未集計";
                            // Clearing the link is what makes OutputJson skip the detail page for
                            // this event.
                            strLink = "";

                            //データ未確定判断
                            SqlCommand objCommandKyogiflg = objConn.CreateCommand();
                            objCommandKyogiflg.CommandType = CommandType.StoredProcedure;
                            objCommandKyogiflg.CommandText = "StatusKyogiflg";
                            objCommandKyogiflg.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            objCommandKyogiflg.Parameters.AddWithValue("@KYOGINO", row["KYOGINO"].ToString());
                            objCommandKyogiflg.Parameters.AddWithValue("@SUBNO", row["SUBNO"].ToString());
                            objCommandKyogiflg.Parameters.AddWithValue("@ROUNDNO", row["ROUNDNO"].ToString());
                            DataTable dtbKyogiflg = new DataTable();
                            SqlDataAdapter objAdapterKyogiflg = new SqlDataAdapter(objCommandKyogiflg);
                            objAdapterKyogiflg.Fill(dtbKyogiflg);

                            // Any row whose KYOGIFLG text is not exactly "1" marks the event 未確定;
                            // with no rows, or all rows "1", it stays 未集計.
                            foreach (DataRow rowKyogiflg in dtbKyogiflg.Rows)
                            {
                                if (!("1").Equals(rowKyogiflg["KYOGIFLG"].ToString()))
                                {
                                    strStatus = "未確定";
                                    break;
                                }
                            }
                        }

                        rowShukei["KyogiMei"] = strKyogiMei;
                        rowShukei["Link"] =strLink;
                        rowShukei["Details"] = strDetails;
                        rowShukei["Status"] = strStatus;
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            // Any exception in the query phase propagates, so a caller never receives a partly
            // built table.
            return htbReturn;
        }

        /// <summary>
        /// 詳細編集処理
        /// </summary>
        /// <param name="p_TaikaiInfo"></param>
        /// <param name="p_CommentInfo"></param>
        /// <param name="p_strDetails"></param>
        /// <param name="p_bolForcedFlg"></param>
        public void OutputResult(TaikaiInfo p_TaikaiInfo, CommentInfo p_CommentInfo, string p_strDetails, bool p_bolForcedFlg = false)
        {

            try
            {
                //生成対象競技のハッシュコードを取得
                string[] strDetails = p_strDetails.Split('-');

                //個人種目か団体種目かを決定↓
                string strSyumoku = strDetails[4];

                //団体種目の場合
                if (("4").Equals(strSyumoku))
                {
                    // PLogOutput is passed by ref, so the writer receives the same logger this
                    // class uses.
                    JsonTimeraceTeamListB jsonTimeraceTeamList = new JsonTimeraceTeamListB(ref PLogOutput);
                    jsonTimeraceTeamList.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strDetails, p_bolForcedFlg);
                }
                else
                {
                    JsonTimeraceTeamListA jsonTimeraceTeamList = new JsonTimeraceTeamListA(ref PLogOutput);
                    jsonTimeraceTeamList.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strDetails, p_bolForcedFlg);
                }

            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }
        #endregion


        #region メソッド
        #endregion

        #region デリゲート型宣言

        /// <summary>
        /// Nested delegate types, distinct from the same-named ones in the other writers; callers
        /// pass methods with these signatures.
        /// </summary>
        public delegate void DelSetLblOutputFile(string p_strFileName);
        public delegate void DelSetPgbOutput(int p_intProgress);

        #endregion
    }
}

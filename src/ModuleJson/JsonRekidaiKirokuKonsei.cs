/*
 * Builds the all-time records list for combined events and writes it as RekidaiKirokuKonsei.json
 * under rekidai/. OutputJson runs the Rekidai_All procedure, groups rows into one table per event
 * key, formats each record value, and looks up the record type name. For every record it also runs
 * KonseiRekidaiDetails on the same connection and attaches the result as a nested table of
 * component results. Failures are logged and rethrown, and the progress callback runs in every
 * case.
 */
using Newtonsoft.Json;
using DRANERIO.DRANERIO.Module;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace DRANERIO.DRANERIO.ModuleJson
{
    public class JsonRekidaiKirokuKonsei
    {
        #region　変数宣言
        private Logger PLogOutput;
        #endregion

        #region　構築子/解放子　コンストラクタ/デストラクタ
        /// <summary>
        /// Only the logger reference passed in at construction is kept; reassigning the caller's
        /// variable later has no effect here.
        /// </summary>
        public JsonRekidaiKirokuKonsei(ref Logger p_LogOutput)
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
        /// <param name="p_bolForcedFlg"></param>
        public void OutputJson(TaikaiInfo p_TaikaiInfo, CommentInfo p_CommentInfo, DelSetPgbOutput p_pgbOutputTask, DelSetLblOutputFile p_pgbOutputFileTask, bool p_bolForcedFlg = false)
        {
            try
            {
                p_pgbOutputFileTask("『歴代記録（混成）』出力中");
                this.PLogOutput.OutputLog("「歴代記録（混成）」\t出力開始");

                Hashtable htbOutputData = new Hashtable();

                try
                {
                    using (SqlConnection objConn = new SqlConnection(ComFunc.GetConnectionString()))
                    {
                        objConn.Open();

                        SqlCommand objCommand = objConn.CreateCommand();
                        objCommand.CommandType = CommandType.StoredProcedure;
                        // Besides the columns the plain list reads, this result must carry
                        // REKIDAINO, which is used to fetch each record's details.
                        objCommand.CommandText = "Rekidai_All";
                        objCommand.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        DataTable dtb = new DataTable();
                        SqlDataAdapter objAdapter = new SqlDataAdapter(objCommand);
                        objAdapter.Fill(dtb);

                        DataTable dtbKyogi = null;
                        Hashtable htbRekidaiKirokuList = new Hashtable();
                        foreach(DataRow row in dtb.Rows)
                        {
                            string strKey = row["KYOGINO"] + "-" + row["SABUNO"];
                            // A table is created only on a key's first appearance, and every row
                            // is added to the most recently created table, so grouping is correct
                            // only when rows sharing a key arrive consecutively.
                            if (!htbRekidaiKirokuList.ContainsKey(strKey))
                            {
                                //親DataTable編集開始
                                dtbKyogi = new DataTable();

                                dtbKyogi.Columns.Add("Shubetsu", typeof(string));
                                dtbKyogi.Columns.Add("SenshuMei", typeof(string));
                                dtbKyogi.Columns.Add("Kiroku", typeof(string));
                                dtbKyogi.Columns.Add("Hizuke", typeof(string));
                                // Details holds a nested table of component results per record; it
                                // is filled only when the detail query returns rows.
                                dtbKyogi.Columns.Add("Details", typeof(DataTable));
                                dtbKyogi.Columns.Add("ShubetsuMei", typeof(string));

                                htbRekidaiKirokuList.Add(strKey, dtbKyogi);
                                //親DataTable編集終了
                            }

                            //親Row編集開始
                            DataRow rowKyogi = dtbKyogi.NewRow();

                            string strKiroku = "";
                            // A null KIROKU yields an empty string. Otherwise the value must be a
                            // decimal, or the cast throws into the outer catch. G29 drops trailing
                            // zeros, so 10.500 becomes "10.5" and 5000.00 becomes "5000".
                            if (!row.IsNull("KIROKU"))
                            {
                                decimal decKiroku =  (decimal)row["KIROKU"];
                                strKiroku =decKiroku.ToString("G29");
                            }

                            rowKyogi["Shubetsu"] = row["COMMENTRYAKU"];
                            rowKyogi["SenshuMei"] = row["SENSYUMEI"];
                            rowKyogi["Kiroku"] = strKiroku;
                            rowKyogi["Hizuke"] = row["HIDUKE"];

                            //記録種別名取得
                            rowKyogi["Details"] = null;
                            // The comment lookup is fetched again for each row, and names are
                            // matched by the abbreviation exactly as in the plain list.
                            Hashtable htbComment = p_CommentInfo.GetHtbComment();
                            if (htbComment.ContainsKey(row["COMMENTRYAKU"]))
                            {
                                Hashtable htbCommentRow = (Hashtable)htbComment[row["COMMENTRYAKU"]];
                                rowKyogi["ShubetsuMei"] = htbCommentRow["CommentMei"];
                            }

                            // The row is added before its details are fetched; assigning Details
                            // afterwards still updates this added row in place.
                            dtbKyogi.Rows.Add(rowKyogi);
                            //親Row編集終了

                            //子DataTable編集開始　記録集個人取得

                            SqlCommand objCommandDetails = objConn.CreateCommand();
                            objCommandDetails.CommandType = CommandType.StoredProcedure;
                            objCommandDetails.CommandText = "KonseiRekidaiDetails";
                            objCommandDetails.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            objCommandDetails.Parameters.AddWithValue("@REKIDAINO", row["REKIDAINO"]);
                            DataTable dtbDetails = new DataTable();
                            SqlDataAdapter objAdapterDetails = new SqlDataAdapter(objCommandDetails);
                            // The meet number and the record's REKIDAINO select that record's
                            // component results.
                            objAdapterDetails.Fill(dtbDetails);

                            // A record with no detail rows keeps Details unset rather than getting
                            // an empty nested table.
                            if(dtbDetails.Rows.Count > 0) 
                            {
                                DataTable dtbKiroku = new DataTable();

                                dtbKiroku.Columns.Add("ShumokuMei", typeof(string));
                                dtbKiroku.Columns.Add("Kiroku", typeof(string));

                                rowKyogi["Details"] = dtbKiroku;

                                foreach (DataRow rowDetails in dtbDetails.Rows)
                                {
                                    //子Row編集開始
                                    DataRow rowKiroku = dtbKiroku.NewRow();

                                    rowKiroku["ShumokuMei"] = rowDetails["SYUMOKUMEI"];
                                    // Component results are copied as returned, without the G29
                                    // formatting applied to the parent record's value.
                                    rowKiroku["Kiroku"] = rowDetails["KIROKU"];

                                    dtbKiroku.Rows.Add(rowKiroku);
                                    //子Row編集終了
                                }
                            }


                            //子DataTable編集終了
                        }

                        htbOutputData.Add("RekidaiKirokuList", htbRekidaiKirokuList);
                    }
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
     

                try
                {
                    //情報をjson書き出し
                    ComFunc.OutputJson(htbOutputData, @"rekidai/", "RekidaiKirokuKonsei.json", p_bolForcedFlg);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                
                PLogOutput.OutputLog("「歴代記録（混成）」\tエラー無");

            }
            catch (Exception ex)
            {
                PLogOutput.ErrorLog("「歴代記録（混成）」\tエラー有", ex);
                throw ex;
            }
            finally
            {
                this.PLogOutput.OutputLog("「歴代記録（混成）」\t出力終了");
                // Runs after success and failure alike, so the caller always receives 2 from this
                // writer.
                p_pgbOutputTask(2);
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

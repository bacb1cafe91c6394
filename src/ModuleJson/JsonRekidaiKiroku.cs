/*
 * Builds the all-time records list for one meet and writes it as RekidaiKiroku.json under
 * rekidai/. OutputJson runs the RekidaKirokuList_All procedure and groups the rows into one table
 * per event key. It fills in each record type's display name from the CommentInfo lookup, then
 * passes a single-entry hash to ComFunc.OutputJson. Start, success and end are logged. Any failure
 * is logged and rethrown, and the progress callback runs either way.
 */
using Newtonsoft.Json;
using DRANERIO.DRANERIO.Module;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace DRANERIO.DRANERIO.ModuleJson
{
    public class JsonRekidaiKiroku
    {
        #region　変数宣言
        private Logger PLogOutput;
        #endregion

        #region　構築子/解放子　コンストラクタ/デストラクタ
        /// <summary>
        /// The logger arrives by ref, but only the reference it holds at this moment is kept, so
        /// the caller later reassigning its variable does not affect this instance.
        /// </summary>
        public JsonRekidaiKiroku(ref Logger p_LogOutput)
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
                // The label callback runs before any database work, so the caller sees this label
                // even when the query fails.
                p_pgbOutputFileTask("『歴代記録』出力中");
                this.PLogOutput.OutputLog("「歴代記録」\t出力開始");

                Hashtable htbOutputData = new Hashtable();

                try
                {
                    using (SqlConnection objConn = new SqlConnection(ComFunc.GetConnectionString()))
                    {

                        objConn.Open();

                        SqlCommand objCommand = objConn.CreateCommand();
                        objCommand.CommandType = CommandType.StoredProcedure;
                        objCommand.CommandText = "RekidaKirokuList_All";
                        objCommand.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        DataTable dtb = new DataTable();
                        SqlDataAdapter objAdapter = new SqlDataAdapter(objCommand);
                        // The connection is already open, so Fill leaves it open and the using
                        // block closes it.
                        objAdapter.Fill(dtb);

                        DataTable dtbKyogi = null;
                        Hashtable htbRekidaiKirokuList = new Hashtable();
                        foreach(DataRow row in dtb.Rows)
                        {
                            // Example: KYOGINO 12 and SABUNO 1 give the key "12-1"; a DBNull part
                            // concatenates as empty text, giving "12-".
                            string strKey = row["KYOGINO"] + "-" + row["SABUNO"];
                            // A table is created only the first time a key appears, and each row
                            // goes into dtbKyogi, the most recently created table, so rows land
                            // under their own key only when all rows for a key arrive
                            // consecutively.
                            if (!htbRekidaiKirokuList.ContainsKey(strKey))
                            {
                                //親DataTable編集開始
                                dtbKyogi = new DataTable();

                                dtbKyogi.Columns.Add("Shubetsu", typeof(string));
                                dtbKyogi.Columns.Add("SenshuMei", typeof(string));
                                dtbKyogi.Columns.Add("Kiroku", typeof(string));
                                dtbKyogi.Columns.Add("Hizuke", typeof(string));
                                dtbKyogi.Columns.Add("ShubetsuMei", typeof(string));

                                htbRekidaiKirokuList.Add(strKey, dtbKyogi);
                                //親DataTable編集終了
                            }

                            //親Row編集開始
                            DataRow rowKyogi = dtbKyogi.NewRow();

                            // Values are copied as returned, without the G29 formatting that the
                            // combined-events writer applies to its record values.
                            rowKyogi["Shubetsu"] = row["COMMENTRYAKU"];
                            rowKyogi["SenshuMei"] = row["SENSYUMEI"];
                            rowKyogi["Kiroku"] = row["KIROKU"];
                            rowKyogi["Hizuke"] = row["HIDUKE"];

                            //記録種別名取得
                            Hashtable htbComment = p_CommentInfo.GetHtbComment();
                            // When the abbreviation is not in the comment lookup, ShubetsuMei is
                            // never assigned and stays DBNull.
                            if (htbComment.ContainsKey(row["COMMENTRYAKU"]))
                            {
                                Hashtable htbCommentRow = (Hashtable)htbComment[row["COMMENTRYAKU"]];
                                rowKyogi["ShubetsuMei"] = htbCommentRow["CommentMei"];
                            }
                            
                            dtbKyogi.Rows.Add(rowKyogi);
                            //親Row編集終了
                        }

                        // The output hash holds one entry, which maps each event key to its table,
                        // and it is handed whole to ComFunc.OutputJson below.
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
                    ComFunc.OutputJson(htbOutputData, @"rekidai/", "RekidaiKiroku.json", p_bolForcedFlg);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                
                // Logged only when both the query and the file write completed without throwing.
                PLogOutput.OutputLog("「歴代記録」\tエラー無");

            }
            catch (Exception ex)
            {
                PLogOutput.ErrorLog("「歴代記録」\tエラー有", ex);
                throw ex;
            }
            finally
            {
                this.PLogOutput.OutputLog("「歴代記録」\t出力終了");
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
        /// These delegate types are nested in this class, so they are separate types from the
        /// same-named delegates declared in the other writers.
        /// </summary>
        public delegate void DelSetLblOutputFile(string p_strFileName);
        public delegate void DelSetPgbOutput(int p_intProgress);

        #endregion
    }
}

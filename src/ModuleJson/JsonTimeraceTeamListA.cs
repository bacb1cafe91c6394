/*
 * Builds the JSON for one timed-race team list and writes it, with a copy of an HTML template,
 * under timeraceshukei/details/. OutputJson splits the details key and runs the TimeraceTeamList
 * procedure once. Each returned row becomes a display row whose rank, record and previous-rank
 * fields are blanked, or set to "OP", by flag and comment checks. Comment codes from all rows feed
 * one joined description. The connection is closed before the files are written.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualBasic.FileIO;
using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO.ModuleJson
{
    public class JsonTimeraceTeamListA
    {
        private Logger PLogOutput;

        /// <param name="p_LogOutput">Logger</param>
        public JsonTimeraceTeamListA(ref Logger p_LogOutput)
        {
            this.PLogOutput = p_LogOutput;
        }

        public void OutputJson(TaikaiInfo p_TaikaiInfo, CommentInfo p_CommentInfo, String p_strDetails, Boolean p_bolForcedFlg = false)
        {
            String strDirPath;
            String strFilePrefix;

            try
            {
                Hashtable htbJson = new Hashtable();
                
                // Field 0 is not read, and SubNo comes before RoundNo here. For example,
                // "X-5-0-2-3-1" gives KyogiNo "5", SubNo "0", RoundNo "2", SyumokuKubun "3" and
                // KirokuKubun "1". Fewer than six fields throws IndexOutOfRangeException.
                String[] arrDetails = p_strDetails.Split('-');
                String strKyogiNo = arrDetails[1];
                String strSubNo = arrDetails[2];
                String strRoundNo = arrDetails[3];
                String strSyumokuKubun = arrDetails[4];
                String strKirokuKubun = arrDetails[5];

                htbJson.Add("KyogiNo", strKyogiNo);
                htbJson.Add("SubNo", strSubNo);

                using (SqlConnection cn = new SqlConnection(ComFunc.GetConnectionString()))
                {
                    cn.Open();

                    Hashtable htbComment = new Hashtable();
                    // The table is added to htbJson before it is filled; the rows added later
                    // appear because the same object is referenced.
                    DataTable dtbTimeRace = new DataTable("TimeraceTeamList");
                    dtbTimeRace.Columns.Add("Jyuni", typeof(String));
                    dtbTimeRace.Columns.Add("No", typeof(String));
                    dtbTimeRace.Columns.Add("Kyogisha", typeof(String));
                    dtbTimeRace.Columns.Add("Shozoku", typeof(String));
                    dtbTimeRace.Columns.Add("Kiroku", typeof(String));
                    dtbTimeRace.Columns.Add("Comment", typeof(String));
                    dtbTimeRace.Columns.Add("Kumi", typeof(String));
                    dtbTimeRace.Columns.Add("Lane", typeof(String));
                    dtbTimeRace.Columns.Add("Chakujyun", typeof(String));
                    dtbTimeRace.Columns.Add("DnsFlg", typeof(String));
                    htbJson.Add("TimeraceTeamList", dtbTimeRace);

                    SqlCommand cm = cn.CreateCommand();
                    cm.CommandType = CommandType.StoredProcedure;
                    cm.CommandText = "TimeraceTeamList";
                    cm.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                    cm.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                    cm.Parameters.AddWithValue("@SUBNO", strSubNo);
                    cm.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                    cm.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);
                    cm.Parameters.AddWithValue("@KIROKUKUBUN", strKirokuKubun);

                    DataTable dt = new DataTable();
                    SqlDataAdapter da = new SqlDataAdapter(cm);

                    // Output rows keep the order in which the procedure returns them; no sorting
                    // is done here.
                    da.Fill(dt);

                    foreach (DataRow row in dt.Rows)
                    {
                        String strJyuni = "";
                        // The open-entry flag takes precedence. An OPENFLG "1" row shows "OP" even
                        // if it is also absent or has DNF or DQ.
                        if (String.Equals(row["OPENFLG"].ToString(), "1"))
                        {
                            strJyuni = "OP";
                        }
                        else if (String.Equals(row["SYUKKETU"].ToString(), "2")
                            || row["RCOMMENT"].ToString().IndexOf("DNF") >= 0
                            || row["RCOMMENT"].ToString().IndexOf("DQ") >= 0)
                        {
                            strJyuni = "";
                        }
                        else
                        {
                            strJyuni = row["JYUNI"].ToString();
                        }
                        
                        String strKiroku = "";
                        // This test has no open-entry check, so an "OP" row keeps its record
                        // unless it is absent or has DNF or DQ.
                        if (String.Equals(row["SYUKKETU"].ToString(), "2")
                            || row["RCOMMENT"].ToString().IndexOf("DNF") >= 0
                            || row["RCOMMENT"].ToString().IndexOf("DQ") >= 0)
                        {
                            strKiroku = "";
                        }
                        else
                        {
                            strKiroku = row["KIROKU"].ToString();
                        }

                        // The same three-way rule applies to the previous placing taken from
                        // PREJYUNI.
                        String strPreJyuni = "";
                        if (String.Equals(row["OPENFLG"].ToString(), "1"))
                        {
                            strPreJyuni = "OP";
                        }
                        else if (String.Equals(row["SYUKKETU"].ToString(), "2")
                            || row["RCOMMENT"].ToString().IndexOf("DNF") >= 0
                            || row["RCOMMENT"].ToString().IndexOf("DQ") >= 0)
                        {
                            strPreJyuni = "";
                        }
                        else
                        {
                            strPreJyuni = row["PREJYUNI"].ToString();
                        }

                        String strDnsFlg = "0";
                        // The DNS mark is set independently; a DNS row keeps its rank and record
                        // unless one of the blanking tests above also matches.
                        if (row["RCOMMENT"].ToString().IndexOf("DNS") >= 0)
                        {
                            strDnsFlg = "1";
                        }

                        DataRow dr = dtbTimeRace.NewRow();
                        dr["Jyuni"] = strJyuni;
                        // The number column is read from NUMBER2.
                        dr["No"] = row["NUMBER2"].ToString();
                        dr["Kyogisha"] = row["KYOGISYAMEI"].ToString();
                        dr["Shozoku"] = row["SYOZOKUMEI"].ToString();
                        dr["Kiroku"] = strKiroku;
                        dr["Comment"] = row["RCOMMENT"].ToString();
                        dr["Kumi"] = row["KUMINO"].ToString();
                        dr["Lane"] = row["LANE"].ToString();
                        dr["Chakujyun"] = strPreJyuni;

                        dr["DnsFlg"] = strDnsFlg;

                        dtbTimeRace.Rows.Add(dr);

                        // Collects each distinct comment code once across all rows; a code missing
                        // from CommentInfo is left out.
                        if (!String.IsNullOrEmpty(row["RCOMMENT"].ToString()))
                        {
                            // Codes are split on "," without trimming, so they must match
                            // CommentInfo keys exactly.
                            String[] arrComment = row["RCOMMENT"].ToString().Split(',');
                            for (int i = 0; i < arrComment.Length; i++)
                            {
                                if (!htbComment.ContainsKey(arrComment[i]) && p_CommentInfo.GetHtbComment().ContainsKey(arrComment[i]))
                                {
                                    htbComment.Add(arrComment[i], p_CommentInfo.GetHtbComment()[arrComment[i]]);
                                }
                            }
                        }
                    }

                    // Joins the descriptions with "、". Hashtable order is not defined, so the
                    // order of the joined descriptions may not follow the order the codes first
                    // appeared.
                    String strTotalCommentSetsumei = "";
                    foreach (String strKey in htbComment.Keys)
                    {
                        if (!String.IsNullOrEmpty(strTotalCommentSetsumei))
                        {
                            strTotalCommentSetsumei += "、";
                        }
                        strTotalCommentSetsumei += ((Hashtable)htbComment[strKey])["CommentSetsumei"];
                    }
                    htbJson.Add("CommentSetsumei", strTotalCommentSetsumei);
                }

                try
                {
                    strDirPath = "timeraceshukei/details/";
                    // The whole details key is the file prefix. For example, "X-5-0-2-3-1" gives
                    // "X-5-0-2-3-1_TimeraceTeamListA.json", and a page of the same name is copied
                    // beside it.
                    strFilePrefix = p_strDetails + "_";
                    ComFunc.OutputJson(htbJson, strDirPath, strFilePrefix + "TimeraceTeamListA.json", p_bolForcedFlg);
                    ComFunc.FileCopy(
                        ComDef.CNST_PATH_BASE_HTML + "TimeraceShukei/TimeraceTeamListA.html", 
                        ComFunc.GetPathSHtml() + strDirPath + strFilePrefix + "TimeraceTeamListA.html", 
                        p_bolForcedFlg);

                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}

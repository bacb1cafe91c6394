/*
 * Builds one JSON document for a track result key and writes it, with a copy of an HTML template,
 * under result/track/. OutputJson splits the key into event, round, sub, heat-count and category
 * fields and adds the header entries. It then opens one connection and makes two passes, one per
 * sort flag. Each pass runs ResultTrackList once per heat and TeamMembers once per non-DNS row,
 * building that flag's own table of heats with nested result and member tables. Comment codes seen
 * in any heat under either flag go into one shared table and are joined into a single description.
 * The connection is closed before the JSON and HTML files are written.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualBasic.FileIO;
using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// All working state of OutputJson is local to the call, so one instance can be reused for many
    /// keys; the only field is the logger.
    /// </summary>
    public class JsonResultTrackB
    {
        private Logger PLogOutput;

        /// <param name="p_LogOutput">Logger</param>
        public JsonResultTrackB(ref Logger p_LogOutput)
        {
            // Stores the caller's logger reference; if the caller later reassigns its own
            // variable, this field does not change.
            this.PLogOutput = p_LogOutput;
        }

        /// <summary>
        /// p_strKekkaFlg is a '-'-separated key whose fields 1 to 7 are required and field 8 is
        /// optional. p_htbKumiShoshuJikan maps a heat number as a string to its call-room
        /// completion time.
        /// </summary>
        public void OutputJson(
            TaikaiInfo p_TaikaiInfo,
            CommentInfo p_CommentInfo,
            String p_strKeyHiduke,
            String p_strKekkaFlg,
            String p_strKyogiMei,
            String p_strRound,
            String p_strChakudori,
            Hashtable p_htbKumiShoshuJikan,
            Boolean p_bolForcedFlg = false)
        {
            String strDirPath;
            String strFileName;

            try
            {
                Hashtable htbJson = new Hashtable();
                
                // Field 0 is not read. For example, "A-12-1-0-3-4-0-2" gives KyogiNo "12", RoundNo
                // "1", SubNo "0", KumiSu "3", SyumokuKubun "4", SubSyumokuKubun "0" and
                // KirokuKubun "2". A key with fewer than eight fields throws
                // IndexOutOfRangeException at index 7.
                String[] arrKekkaFlg = p_strKekkaFlg.Split('-');
                String strKyogiNo = arrKekkaFlg[1];
                String strRoundNo = arrKekkaFlg[2];
                String strSubNo = arrKekkaFlg[3];
                String strKumiSu = arrKekkaFlg[4];
                String strSyumokuKubun = arrKekkaFlg[5];
                String strSubSyumokuKubun = arrKekkaFlg[6];
                String strKirokuKubun = arrKekkaFlg[7];
                // An eight-field key leaves this at "0". A ninth field overrides it, and any
                // fields after the ninth are ignored.
                String strSubKirokuKubun = "0";
                if (arrKekkaFlg.Length >= 9)
                {
                    strSubKirokuKubun = arrKekkaFlg[8];
                }

                htbJson.Add("KyogiNo", strKyogiNo);
                htbJson.Add("SubNo", strSubNo);
                // The key ends with a trailing "-"; event "12" gives the tournament number
                // followed by "-12-".
                String strDetailKey = p_TaikaiInfo.GetPTaikaino() + "-" + strKyogiNo + "-";
                htbJson.Add("DetailKey", strDetailKey);
                htbJson.Add("Title", "結果一覧（" + ComFunc.FormatDate(p_strKeyHiduke) + "）");

                // A placing of exactly "-" drops the third part. The parts are joined with the
                // full-width space U+3000.
                if (String.Equals(p_strChakudori, "-"))
                {
                    htbJson.Add("SubTitle", p_strKyogiMei + "\u3000" + p_strRound);
                }
                else
                {
                    htbJson.Add("SubTitle", p_strKyogiMei + "\u3000" + p_strRound + "\u3000" + p_strChakudori);
                }

                // Categories "3" and "12" always hide reaction times, whatever the option setting
                // says.
                if (String.Equals(strSyumokuKubun, "3")
                    || String.Equals(strSyumokuKubun, "12"))
                {
                    htbJson.Add("ReactionTimeDispFlg", "0");
                }
                else
                {
                    // Only an ini value of exactly "1" turns reaction times on; any other value
                    // gives "0".
                    string strReactionTime = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "ReactionTime");
                    if (String.Equals(strReactionTime, "1"))
                    {
                        htbJson.Add("ReactionTimeDispFlg", "1");
                    }
                    else
                    {
                        htbJson.Add("ReactionTimeDispFlg", "0");
                    }
                }
                

                using (SqlConnection cn = new SqlConnection(ComFunc.GetConnectionString()))
                {
                    cn.Open();

                    // Each flag is sent as @SORTFLG, and each gets its own heat table, so the JSON
                    // carries the same heats in both sort orders.
                    String strSortNaibuKakutei = "1";
                    String strSortKumiJokyo = "2";
                    String[] arrSortFlg = { strSortNaibuKakutei, strSortKumiJokyo };

                    // htbComment is shared by both passes and every heat, so a code that appears
                    // in several heats is added once.
                    Hashtable htbComment = new Hashtable();
                    Hashtable htbKumiInfo = new Hashtable();
                    for (int p = 0; p < arrSortFlg.Length; p++)
                    {
                        DataTable dtbResultInfo = new DataTable("ResultInfo");
                        dtbResultInfo.Columns.Add("Status", typeof(String));
                        dtbResultInfo.Columns.Add("ShoshuJikan", typeof(String));
                        dtbResultInfo.Columns.Add("ResultList", typeof(DataTable));
                        dtbResultInfo.Columns.Add("TeamOrder", typeof(String));
                        // The heat table is stored before it is filled; rows added later still
                        // appear because the same object is referenced.
                        htbKumiInfo.Add(arrSortFlg[p], dtbResultInfo);

                        // int.Parse throws FormatException on a non-numeric heat count. A count of
                        // "0" runs no queries and leaves this flag's table empty.
                        for (int intKumiSu = int.Parse(strKumiSu), intKumi = 1; intKumi <= intKumiSu; intKumi++)
                        {
                            SqlCommand cm = cn.CreateCommand();
                            cm.CommandType = CommandType.StoredProcedure;
                            cm.CommandText = "ResultTrackList";
                            cm.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            cm.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                            cm.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                            cm.Parameters.AddWithValue("@SUBNO", strSubNo);
                            cm.Parameters.AddWithValue("@KUMINO", intKumi);
                            cm.Parameters.AddWithValue("@KYOGISYAFLG", "1");
                            cm.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);
                            cm.Parameters.AddWithValue("@SUBSYUMOKUKUBUN", strSubSyumokuKubun);
                            cm.Parameters.AddWithValue("@SUBKIROKUKUBUN", strSubKirokuKubun);
                            cm.Parameters.AddWithValue("@SORTFLG", arrSortFlg[p]);

                            DataTable dt = new DataTable();
                            SqlDataAdapter da = new SqlDataAdapter(cm);

                            da.Fill(dt);

                            // A heat that returns no rows gets no entry at all. Table rows
                            // therefore line up with the heats that had data, not with heat
                            // numbers, and the Status text carries the heat number.
                            if (dt.Rows.Count > 0)
                            {
                                DataRow row = dt.Rows[0];
                                // The heat-level flags used for the status are read from the first
                                // row only.
                                String strKumiStatus = ComFunc.GetKumiStatus(row["KYOGIFLG"].ToString(),
                                                                row["KINOUFLG"].ToString(),
                                                                row["ROLLCALLFLG"].ToString(),
                                                                row["KHOST"].ToString(),
                                                                row["RHOST"].ToString(),
                                                                row["KUMIWAKEFLG"].ToString());

                                DataRow[] arrDataRow = null;
                                // Rows keep the procedure's order when the heat is "確定" or when
                                // the first row already has a rank. For example, an unconfirmed
                                // heat whose first row has an empty JYUNI is reordered by LANE.
                                if (String.Equals(strKumiStatus, "確定"))
                                {
                                    arrDataRow = dt.Select();
                                }
                                else if (String.IsNullOrEmpty(row["JYUNI"].ToString()))
                                {
                                    arrDataRow = dt.Select("", "LANE");
                                }
                                else
                                {
                                    arrDataRow = dt.Select();
                                }

                                DataRow drInfo = dtbResultInfo.NewRow();
                                drInfo["Status"] = intKumi + "組 " + strKumiStatus;
                                // A heat number missing from p_htbKumiShoshuJikan yields null,
                                // which concatenates as empty. The text is then just "招集完了時刻 ".
                                drInfo["ShoshuJikan"] = "招集完了時刻 " + p_htbKumiShoshuJikan[intKumi.ToString()];
                                // This is a placeholder; the roll-call check after the row loop
                                // sets the final value.
                                drInfo["TeamOrder"] = "0";
                                dtbResultInfo.Rows.Add(drInfo);

                                DataTable resultList = new DataTable("ResultList");
                                resultList.Columns.Add("Lane", typeof(String));
                                resultList.Columns.Add("No", typeof(String));
                                resultList.Columns.Add("Team", typeof(String));
                                resultList.Columns.Add("TeamTitle", typeof(String));
                                resultList.Columns.Add("ShozokuMei", typeof(String));
                                resultList.Columns.Add("Kiroku", typeof(String));
                                resultList.Columns.Add("Jyuni", typeof(String));
                                resultList.Columns.Add("Comment", typeof(String));
                                resultList.Columns.Add("Tsuka", typeof(String));
                                resultList.Columns.Add("ReactionTime", typeof(String));
                                resultList.Columns.Add("DnsFlg", typeof(String));
                                resultList.Columns.Add("TeamMember", typeof(DataTable));
                                drInfo["ResultList"] = resultList;

                                for (int j = 0; j < arrDataRow.Length; j++)
                                {
                                    DataRow row2 = arrDataRow[j];
                                    String strDnsFlg = "0";
                                    // This is a substring test, so any comment containing "DNS",
                                    // such as "DNS,R", marks the row.
                                    if (row2["RCOMMENT"].ToString().IndexOf("DNS") >= 0)
                                    {
                                        strDnsFlg = "1";
                                    }

                                    DataRow rd = resultList.NewRow();
                                    rd["Lane"] = row2["LANE"].ToString();
                                    rd["No"] = row2["NUMBER"].ToString();
                                    rd["Team"] = ComFunc.BrReplace(row2["KYOGISYAMEI"].ToString());

                                    if (String.Equals(strDnsFlg, "0"))
                                    {
                                        // The title is derived from the team name after BrReplace
                                        // has already been applied.
                                        rd["TeamTitle"] = ComFunc.GetTeamTitle(rd["Team"].ToString());
                                    }
                                    else
                                    {
                                        rd["TeamTitle"] = null;
                                    }
                                    rd["ShozokuMei"] = ComFunc.BrReplace(row2["SYOZOKUMEI"].ToString());
                                    rd["Kiroku"] = ComFunc.BrReplace(row2["KIROKU"].ToString());
                                    rd["Jyuni"] = row2["JYUNI"].ToString();
                                    rd["Comment"] = row2["RCOMMENT"].ToString();
                                    rd["Tsuka"] = row2["PLUS"].ToString();
                                    rd["ReactionTime"] = row2["EXTEND5"].ToString();
                                    rd["DnsFlg"] = strDnsFlg;

                                    resultList.Rows.Add(rd);

                                    // Members are queried once per non-DNS row in each pass. For
                                    // example, 3 heats of 8 running teams run 2 × (3 + 24) = 54
                                    // procedure calls in total.
                                    if (String.Equals(strDnsFlg, "0"))
                                    {
                                        SqlCommand cm2 = cn.CreateCommand();
                                        cm2.CommandType = CommandType.StoredProcedure;
                                        cm2.CommandText = "TeamMembers";
                                        cm2.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                        cm2.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                        cm2.Parameters.AddWithValue("@SUBNO", strSubNo);
                                        cm2.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                        cm2.Parameters.AddWithValue("@KUMINO", intKumi);
                                        // The lane is passed as text, taken from the same row that
                                        // produced this result row.
                                        cm2.Parameters.AddWithValue("@LANE", row2["LANE"].ToString());

                                        DataTable dt2 = new DataTable();
                                        SqlDataAdapter da2 = new SqlDataAdapter(cm2);

                                        da2.Fill(dt2);

                                        // A team with no member rows gets a null TeamMember
                                        // instead of an empty table.
                                        if (dt2.Rows.Count > 0)
                                        {
                                            DataTable teamMember = new DataTable("TeamMembers");
                                            teamMember.Columns.Add("Order", typeof(String));
                                            teamMember.Columns.Add("KyogishaMei", typeof(String));
                                            teamMember.Columns.Add("Seibetsu", typeof(String));
                                            teamMember.Columns.Add("Gakunen", typeof(String));
                                            teamMember.Columns.Add("Shozoku", typeof(String));
                                            rd["TeamMember"] = teamMember;

                                            foreach (DataRow row3 in dt2.Rows)
                                            {
                                                DataRow teamMemberInfo = teamMember.NewRow();
                                                teamMemberInfo["Order"] = row3["SOUJUN"].ToString();
                                                // Kana and name are joined with a literal "<br>" so
                                                // the page shows them on two lines.
                                                teamMemberInfo["KyogishaMei"] = row3["KYOGISYAKANA"].ToString() + "<br>" + row3["KYOGISYAMEI"].ToString();
                                                teamMemberInfo["Seibetsu"] = row3["SEIBETU"].ToString();
                                                teamMemberInfo["Gakunen"] = row3["GAKUNEN"].ToString();
                                                teamMemberInfo["Shozoku"] = row3["SYOZOKUMEI"].ToString();
                                                teamMember.Rows.Add(teamMemberInfo);
                                            }
                                        }
                                        else
                                        {
                                            rd["TeamMember"] = null;
                                        }
                                    }
                                    else
                                    {
                                        rd["TeamMember"] = null;
                                    }

                                    if (!String.IsNullOrEmpty(row2["RCOMMENT"].ToString()))
                                    {
                                        // Codes are matched exactly as split, without trimming, so
                                        // " DQ" with a leading space is a different key from "DQ".
                                        String[] arrComment = row2["RCOMMENT"].ToString().Split(',');
                                        for (int k = 0; k < arrComment.Length; k++)
                                        {
                                            // A code missing from CommentInfo is skipped without
                                            // error and adds nothing to the description.
                                            if (!htbComment.ContainsKey(arrComment[k]) && p_CommentInfo.GetHtbComment().ContainsKey(arrComment[k]))
                                            {
                                                htbComment.Add(arrComment[k], p_CommentInfo.GetHtbComment()[arrComment[k]]);
                                            }
                                        }
                                    }
                                }

                                // The first row's roll-call flag decides for the whole heat. When
                                // it is not "1", member tables already fetched are cleared, so
                                // member lists reach the JSON only for heats with the flag set.
                                if (String.Equals(row["ROLLCALLFLG"].ToString(), "1"))
                                {
                                    drInfo["TeamOrder"] = "1";
                                }
                                else
                                {
                                    drInfo["TeamOrder"] = "0";
                                    foreach (DataRow row3 in resultList.Rows)
                                    {
                                        row3["TeamMember"] = null;
                                    }
                                }
                            }
                        }
                    }
                    // ResultInfo is the Hashtable keyed "1" and "2", each holding its own heat
                    // table.
                    htbJson.Add("ResultInfo", htbKumiInfo);

                    // The joined descriptions follow Hashtable order, as in the timed-race list.
                    String strTotalCommentSetsumei = "";
                    foreach (String strKey in htbComment.Keys)
                    {
                        if (!String.IsNullOrEmpty(strTotalCommentSetsumei))
                        {
                            strTotalCommentSetsumei += "、";
                        }
                        strTotalCommentSetsumei += ((Hashtable)htbComment[strKey])["CommentSetsumei"];
                    }
                    // The key is always present; it holds an empty string when no known codes were
                    // seen.
                    htbJson.Add("CommentSetsumei", strTotalCommentSetsumei);


                    // Only KirokuKubun "2" loads the list of related events; its names pass
                    // through CutKyogiMei.
                    if (String.Equals(strKirokuKubun, "2"))
                    {
                        SqlCommand cm3 = cn.CreateCommand();
                        cm3.CommandType = CommandType.StoredProcedure;
                        cm3.CommandText = "RekidaKirokuGattai";
                        cm3.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        cm3.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                        cm3.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                        cm3.Parameters.AddWithValue("@SUBNO", strSubNo);

                        DataTable dt3 = new DataTable();
                        SqlDataAdapter da3 = new SqlDataAdapter(cm3);

                        da3.Fill(dt3);

                        DataTable rekidaiKyogiList = new DataTable("RekidaiKyogiList");
                        rekidaiKyogiList.Columns.Add("KyogiNo", typeof(String));
                        rekidaiKyogiList.Columns.Add("KyogiMei", typeof(String));
                        htbJson.Add("RekidaiKyogiList", rekidaiKyogiList);

                        foreach (DataRow dr in dt3.Rows)
                        {
                            String strKyogiMei = ComFunc.CutKyogiMei(dr["KYOGIMEI"].ToString());

                            DataRow rd3 = rekidaiKyogiList.NewRow();

                            rd3["KyogiNo"] = dr["KYOGINO"].ToString();
                            rd3["KyogiMei"] = strKyogiMei;
                            rekidaiKyogiList.Rows.Add(rd3);
                        }
                    }
                    else
                    {
                        // The key is always added, as null here, so the JSON shape does not depend
                        // on the category.
                        htbJson.Add("RekidaiKyogiList", null);
                    }
                }
            

                try
                {
                    strDirPath = "result/track/";
                    // For example, date "20240101" and key K give "20240101_K_ResultTrackB.json".
                    strFileName = p_strKeyHiduke + "_" + p_strKekkaFlg + "_";
                    ComFunc.OutputJson(htbJson, strDirPath, strFileName + "ResultTrackB.json", p_bolForcedFlg);
                    // The HTML template is copied next to the JSON with the same prefix, so each
                    // result key gets its own page. The forced flag is passed to both writes.
                    ComFunc.FileCopy(
                        ComDef.CNST_PATH_BASE_HTML + "ResultTrack/ResultTrackB.html",
                        ComFunc.GetPathSHtml() + strDirPath + strFileName + "ResultTrackB.html",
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

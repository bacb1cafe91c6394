/*
 * Builds the JSON for one relay result page of a time-race round and copies its HTML layout beside
 * it. The details string supplies the event, sub number, round and two kind codes, all used to
 * call TimeraceTeamList for one row per team. Each team row is turned into display values for
 * rank, time and finish order, a DNS flag and its comment. Teams not marked DNS get a nested
 * member table from TimeraceTeamMember, keyed by heat and lane. Comment names from every team are
 * explained once through CommentInfo and joined into one string before the hashtable is written
 * under timeraceshukei/details/.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// リレー種目結果一覧情報を管理するクラスです。
    /// </summary>
    public class JsonTimeraceTeamListB
    {
        //ログ出力クラス
        private Module.Logger PLogOutput;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p_LogOutput">ログ出力クラスのポインタ</param>
        public JsonTimeraceTeamListB(
            ref Module.Logger p_LogOutput)
        {
            // 受け取ったアドレスをグローバルに格納
            this.PLogOutput = p_LogOutput;
        }

        /// <summary>
        /// リレー種目結果一覧情報のJSONを出力します。
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報クラスのポインタ</param>
        /// <param name="p_strDetails">一覧部分のポインタ</param>
        /// <param name="p_bolForcedFlg">強制JSON出力フラグ</param>
        public void OutputJson(
            Module.TaikaiInfo p_TaikaiInfo,
            Module.CommentInfo p_CommentInfo,
            string p_strDetails,
            bool p_bolForcedFlg = false)
        {
            // Every failure, including a details string with fewer than six "-" parts, which makes
            // the indexing below throw, reaches the caller.
            try
            {
                //出力用のHashtable
                Hashtable htbJson = new Hashtable();

                //htbJsonの作成
                //詳細を"-"で分割し、第2要素以降を競技No、サブNo、ラウンドNo、種目区分、記録区分とする。
                string[] array_Details = p_strDetails.Split('-');
                // Parts at index 1 to 5 are taken in order: "7-12-1-2-3-4" gives KyogiNo "12",
                // SubNo "1", RoundNo "2", SyumokuKubun "3", KirokuKubun "4"; index 0 is not used
                // here.
                string KyogiNo = array_Details[1];
                string SubNo = array_Details[2];
                string RoundNo = array_Details[3];
                string SyumokuKubun = array_Details[4];
                string KirokuKubun = array_Details[5];

                htbJson.Add("KyogiNo", KyogiNo);
                // RoundNo and the two kind codes only filter the queries and are not put into the
                // JSON.
                htbJson.Add("SubNo", SubNo);

                // データベース接続情報を取得する。
                using (SqlConnection cnDb = new SqlConnection(Module.ComFunc.GetConnectionString()))
                {
                    // データベース接続を開く。
                    cnDb.Open();

                    // タイムレース一覧のデータ設定
                    Hashtable htb_CommentSetsumei = new Hashtable();

                    // One row per team; TimeraceTeamMember holds a whole DataTable per row, or
                    // null.
                    DataTable table_TimeraceTeamList = new DataTable("TimeraceTeamList");
                    table_TimeraceTeamList.Columns.Add("Jyuni", typeof(string));
                    table_TimeraceTeamList.Columns.Add("No", typeof(string));
                    table_TimeraceTeamList.Columns.Add("TeamMei", typeof(string));
                    table_TimeraceTeamList.Columns.Add("Shozoku", typeof(string));
                    table_TimeraceTeamList.Columns.Add("Kiroku", typeof(string));
                    table_TimeraceTeamList.Columns.Add("Comment", typeof(string));
                    table_TimeraceTeamList.Columns.Add("Kumi", typeof(string));
                    table_TimeraceTeamList.Columns.Add("Lane", typeof(string));
                    table_TimeraceTeamList.Columns.Add("Chakujyun", typeof(string));
                    table_TimeraceTeamList.Columns.Add("DnsFlg", typeof(string));
                    table_TimeraceTeamList.Columns.Add("TimeraceTeamMember", typeof(DataTable));
                    htbJson.Add("TimeraceTeamList", table_TimeraceTeamList);


                    // SQLコマンドを作成
                    SqlCommand cmDb_TimeraceTeamList = cnDb.CreateCommand();
                    cmDb_TimeraceTeamList.CommandType = CommandType.StoredProcedure;
                    cmDb_TimeraceTeamList.CommandText = "TimeraceTeamList";

                    // パラメータを設定(検索条件を設定)
                    cmDb_TimeraceTeamList.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                    // The list query receives all five parsed parts; the member query below uses
                    // only the first three plus heat and lane.
                    cmDb_TimeraceTeamList.Parameters.AddWithValue("@KYOGINO", KyogiNo);
                    cmDb_TimeraceTeamList.Parameters.AddWithValue("@SUBNO", SubNo);
                    cmDb_TimeraceTeamList.Parameters.AddWithValue("@ROUNDNO", RoundNo);
                    cmDb_TimeraceTeamList.Parameters.AddWithValue("@SYUMOKUKUBUN", SyumokuKubun);
                    cmDb_TimeraceTeamList.Parameters.AddWithValue("@KIROKUKUBUN", KirokuKubun);

                    // データテーブルを作成
                    DataTable table_TimeraceTeamListData = new DataTable();
                    SqlDataAdapter sda_TimeraceTeamList = new SqlDataAdapter(cmDb_TimeraceTeamList);

                    // Rows keep the procedure's order; nothing is sorted here.
                    sda_TimeraceTeamList.Fill(table_TimeraceTeamListData);

                    //データの内容分ループ
                    foreach (DataRow row_TimeraceTeamListData in table_TimeraceTeamListData.Rows)
                    {
                        // 順位
                        string vwJyuni = "";
                        // An open (OP) entry shows OP for both rank and finish order even if it
                        // did not start or was disqualified. Its time follows the DNS/DNF/DQ rule
                        // in the 記録 block below on its own.
                        if (String.Equals(row_TimeraceTeamListData["OPENFLG"].ToString(), "1"))
                        {
                            vwJyuni = "OP";
                        }
                        else if (String.Equals(row_TimeraceTeamListData["SYUKKETU"].ToString(), "2")
                            || row_TimeraceTeamListData["RCOMMENT"].ToString().IndexOf("DNF") >= 0
                            || row_TimeraceTeamListData["RCOMMENT"].ToString().IndexOf("DQ") >= 0)
                        {
                            // A non-open team that did not start (SYUKKETU "2") or whose comment
                            // contains "DNF" or "DQ" gets no rank; the test is a substring match,
                            // so any comment name containing those letters counts.
                            vwJyuni = "";
                        }
                        else
                        {
                            vwJyuni = row_TimeraceTeamListData["JYUNI"].ToString();
                        }

                        // 記録
                        string vwKiroku = "";
                        if (String.Equals(row_TimeraceTeamListData["SYUKKETU"].ToString(), "2")
                            || row_TimeraceTeamListData["RCOMMENT"].ToString().IndexOf("DNF") >= 0
                            || row_TimeraceTeamListData["RCOMMENT"].ToString().IndexOf("DQ") >= 0)
                        {
                            vwKiroku = "";
                        }
                        else
                        {
                            // The stored KIROKU value is shown without any formatting.
                            vwKiroku = row_TimeraceTeamListData["KIROKU"].ToString();
                        }

                        // 着順
                        string vwChakujyun = "";
                        if (String.Equals(row_TimeraceTeamListData["OPENFLG"].ToString(), "1"))
                        {
                            vwChakujyun = "OP";
                        }
                        else if (String.Equals(row_TimeraceTeamListData["SYUKKETU"].ToString(), "2")
                            || row_TimeraceTeamListData["RCOMMENT"].ToString().IndexOf("DNF") >= 0
                            || row_TimeraceTeamListData["RCOMMENT"].ToString().IndexOf("DQ") >= 0)
                        {
                            vwChakujyun = "";
                        }
                        else
                        {
                            // Finish order comes from PREJYUNI, a separate column from the JYUNI
                            // used for rank.
                            vwChakujyun = row_TimeraceTeamListData["PREJYUNI"].ToString();
                        }
                        
                        //DNSフラグ
                        string chkDns = "0";
                        // DnsFlg depends only on "DNS" appearing in RCOMMENT, not on SYUKKETU: a
                        // team with SYUKKETU "2" but no DNS comment gets "0" and still has its
                        // members looked up.
                        if (row_TimeraceTeamListData["RCOMMENT"].ToString().IndexOf("DNS") >= 0)
                        {
                            chkDns = "1";
                        }

                        // 行を追加
                        DataRow newRow_TimeraceTeamList = table_TimeraceTeamList.NewRow();
                        newRow_TimeraceTeamList["Jyuni"] = vwJyuni;
                        newRow_TimeraceTeamList["No"] = row_TimeraceTeamListData["KYOGISYANO"].ToString();
                        newRow_TimeraceTeamList["TeamMei"] = row_TimeraceTeamListData["KYOGISYAMEI"].ToString();
                        newRow_TimeraceTeamList["Shozoku"] = row_TimeraceTeamListData["SYOZOKUMEI"].ToString();
                        newRow_TimeraceTeamList["Kiroku"] = vwKiroku;
                        // The raw comment string, possibly several comma-separated names, is shown
                        // as is; explanations are gathered separately below.
                        newRow_TimeraceTeamList["Comment"] = row_TimeraceTeamListData["RCOMMENT"].ToString();
                        newRow_TimeraceTeamList["Kumi"] = row_TimeraceTeamListData["KUMINO"].ToString();
                        newRow_TimeraceTeamList["Lane"] = row_TimeraceTeamListData["LANE"].ToString();
                        newRow_TimeraceTeamList["Chakujyun"] = vwChakujyun;
                        newRow_TimeraceTeamList["DnsFlg"] = chkDns;
                        // The row is added before its member table is set; the later assignment to
                        // the column still updates the same row object.
                        table_TimeraceTeamList.Rows.Add(newRow_TimeraceTeamList);

                        //キャッシュに追加する
                        if (!String.IsNullOrEmpty(row_TimeraceTeamListData["RCOMMENT"].ToString()))
                        {
                            // "DNF,DQ" gives two names, each explained at most once per page.
                            string[] comments = row_TimeraceTeamListData["RCOMMENT"].ToString().Split(',');
                            for (int lngComment = 0; lngComment < comments.Length; lngComment++)
                            {
                                // A comment name missing from CommentInfo gets no explanation.
                                if (!htb_CommentSetsumei.ContainsKey(comments[lngComment]) && p_CommentInfo.GetHtbComment().ContainsKey(comments[lngComment]))
                                {
                                    // The ContainsKey check keeps Hashtable.Add from throwing when
                                    // several teams carry the same name.
                                    htb_CommentSetsumei.Add(comments[lngComment], p_CommentInfo.GetHtbComment()[comments[lngComment]]);
                                }
                            }
                        }

                        //DNSではない場合はメンバーを取得する
                        if (String.Equals(chkDns, "0"))
                        {
                            // SQLコマンドを作成
                            SqlCommand cmDb_TimeraceTeamMember = cnDb.CreateCommand();
                            // Members are fetched only for teams with DnsFlg "0", one query per
                            // team over the shared connection.
                            cmDb_TimeraceTeamMember.CommandType = CommandType.StoredProcedure;
                            cmDb_TimeraceTeamMember.CommandText = "TimeraceTeamMember";

                            // パラメータを設定(検索条件を設定)
                            cmDb_TimeraceTeamMember.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            cmDb_TimeraceTeamMember.Parameters.AddWithValue("@KYOGINO", KyogiNo);
                            cmDb_TimeraceTeamMember.Parameters.AddWithValue("@SUBNO", SubNo);
                            cmDb_TimeraceTeamMember.Parameters.AddWithValue("@ROUNDNO", RoundNo);
                            // Heat and lane pick out this team within the event, sub number and
                            // round.
                            cmDb_TimeraceTeamMember.Parameters.AddWithValue("@KUMINO", row_TimeraceTeamListData["KUMINO"].ToString());
                            cmDb_TimeraceTeamMember.Parameters.AddWithValue("@LANE", row_TimeraceTeamListData["LANE"].ToString());

                            // データテーブルを作成
                            DataTable table_TimeraceTeamMemberData = new DataTable();
                            SqlDataAdapter sda_TimeraceTeamMember = new SqlDataAdapter(cmDb_TimeraceTeamMember);

                            sda_TimeraceTeamMember.Fill(table_TimeraceTeamMemberData);

                            // An empty member result leaves the cell null rather than an empty
                            // table, the same as for a DNS team.
                            if (table_TimeraceTeamMemberData.Rows.Count > 0)
                            {
                                // タイムレースメンバー一覧のデータ設定
                                DataTable table_TimeraceTeamMember = new DataTable("TimeraceTeamMember");
                                table_TimeraceTeamMember.Columns.Add("Order", typeof(string));
                                table_TimeraceTeamMember.Columns.Add("KyogishaMei", typeof(string));
                                table_TimeraceTeamMember.Columns.Add("Seibetsu", typeof(string));
                                table_TimeraceTeamMember.Columns.Add("Gakunen", typeof(string));
                                table_TimeraceTeamMember.Columns.Add("Shozoku", typeof(string));
                                // The nested table is attached before it is filled; rows added
                                // afterwards appear in it because the cell holds the same object.
                                newRow_TimeraceTeamList["TimeraceTeamMember"] = table_TimeraceTeamMember;

                                foreach (DataRow row_TimeraceTeamMemberData in table_TimeraceTeamMemberData.Rows)
                                {
                                    // 行を追加
                                    DataRow newRow_TimeraceTeamMember = table_TimeraceTeamMember.NewRow();
                                    // SOUJUN is copied as a string; members keep the procedure's
                                    // row order and are not sorted by it.
                                    newRow_TimeraceTeamMember["Order"] = row_TimeraceTeamMemberData["SOUJUN"].ToString();
                                    newRow_TimeraceTeamMember["KyogishaMei"] = row_TimeraceTeamMemberData["KYOGISYAKANA"].ToString() + "<br>" + row_TimeraceTeamMemberData["KYOGISYAMEI"].ToString();
                                    newRow_TimeraceTeamMember["Seibetsu"] = row_TimeraceTeamMemberData["SEIBETU"].ToString();
                                    newRow_TimeraceTeamMember["Gakunen"] = row_TimeraceTeamMemberData["GAKUNEN"].ToString();
                                    newRow_TimeraceTeamMember["Shozoku"] = row_TimeraceTeamMemberData["SYOZOKUMEI"].ToString();
                                    table_TimeraceTeamMember.Rows.Add(newRow_TimeraceTeamMember);
                                }
                            }
                            else
                            {
                                newRow_TimeraceTeamList["TimeraceTeamMember"] = null;
                            }
                        }
                        else
                        {
                            newRow_TimeraceTeamList["TimeraceTeamMember"] = null;
                        }
                    }

                    string CommentSetsumei = "";

                    // Hashtable enumeration order is unspecified, so explanation order need not
                    // match the order names were met; "、" goes only between entries, and no names
                    // give "".
                    foreach (string strCommentMei in htb_CommentSetsumei.Keys)
                    {
                        if (!String.IsNullOrEmpty(CommentSetsumei))
                        {
                            CommentSetsumei = CommentSetsumei + "、";
                        }

                        CommentSetsumei = CommentSetsumei + ((Hashtable)htb_CommentSetsumei[strCommentMei])["CommentSetsumei"];
                    }

                    // The key is always present, with "" when no name had an explanation.
                    htbJson.Add("CommentSetsumei", CommentSetsumei);
                }

                //JSONの出力
                string strDir = "timeraceshukei/details/";
                // Details "7-12-1-2-3-4" gives "7-12-1-2-3-4_TimeraceTeamListB.json" and the
                // matching .html in timeraceshukei/details/.
                string strFilePrefix = p_strDetails + "_";
                Module.ComFunc.OutputJson(htbJson, strDir, strFilePrefix + "TimeraceTeamListB.json", p_bolForcedFlg);

                // レイアウトファイルをコピー
                Module.ComFunc.FileCopy(Module.ComDef.CNST_PATH_BASE_HTML + "TimeraceShukei/TimeraceTeamListB.html",
                                        Module.ComFunc.GetPathSHtml() + strDir + strFilePrefix + "TimeraceTeamListB.html", p_bolForcedFlg);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
    }
}

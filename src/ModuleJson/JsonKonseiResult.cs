/*
 * Builds the JSON for one combined-event result page and copies its HTML layout next to it. The
 * event number comes from the details string. Over one open connection, KonseiSyumoku supplies the
 * sub-events, whose order fixes the header and every competitor's mark columns, and KonseiResult
 * supplies one row per competitor. For each competitor, a KonseiKobetu query gives the sub-event
 * marks and, when a result comment is set, a Comment query decides whether the total is shown.
 * Comment names met along the way are explained through CommentInfo and joined into one string,
 * then the hashtable is written under konseishukei/details/.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// 種目情報を管理するクラスです。
    /// </summary>
    public class JsonKonseiResult
    {
        //ログ出力クラス
        private Module.Logger PLogOutput;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p_LogOutput">ログ出力クラスのポインタ</param>
        public JsonKonseiResult(ref Module.Logger p_LogOutput)
        {
            // 受け取ったアドレスをグローバルに格納
            this.PLogOutput = p_LogOutput;
        }

        /// <summary>
        /// 種目結果一覧情報のJSONを出力します。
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
            // Every failure inside, from a details string without "-" to a database or file error,
            // goes to the caller; JsonKonseiShukei.OutputJson catches it per event, logs it under
            // the event's details string and carries on with the next event.
            try
            {
                //出力用のHashtable
                Hashtable htbJson = new Hashtable();

                //htbJsonの作成
                //詳細を"-"で分割し、第2要素を"KyogiNo"のキーの値とする。
                //"SubNo"のキーの値は"0"とする。
                string[] array_Details = p_strDetails.Split('-');
                // Index 1 is the second "-" part: details "7-12" gives KyogiNo "12"; index 0 is
                // not used here.
                string KyogiNo = array_Details[1];
                htbJson.Add("KyogiNo", KyogiNo);
                // SubNo is always "0" on this page; unlike the relay page, the details string
                // carries no sub number.
                htbJson.Add("SubNo", "0");

                // データベース接続情報を取得する。
                using (SqlConnection cnDb = new SqlConnection(Module.ComFunc.GetConnectionString()))
                {
                    // データベース接続を開く。
                    cnDb.Open();

                    // Maps each comment name to its CommentInfo entry (a Hashtable read for its
                    // "CommentSetsumei" key at the end); it is shared by all competitors, so each
                    // name is explained once per page.
                    Hashtable htb_CommentSetsumei = new Hashtable();

                    // ヘッダー情報

                        // SQLコマンドを作成
                        SqlCommand cmDb_headerSyumoku = cnDb.CreateCommand();
                        // The same procedure with the same two parameters feeds
                        // JsonKonseiShukei.GetData, so these headers are the sub-events whose
                        // tallies set the list page's status.
                        cmDb_headerSyumoku.CommandType = CommandType.StoredProcedure;
                        cmDb_headerSyumoku.CommandText = "KonseiSyumoku";

                        // パラメータを設定(検索条件を設定)
                        cmDb_headerSyumoku.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        cmDb_headerSyumoku.Parameters.AddWithValue("@KYOGINO", KyogiNo);

                        // データテーブルを作成
                        DataTable table_headerSyumoku = new DataTable();
                        SqlDataAdapter sda_headerSyumoku = new SqlDataAdapter(cmDb_headerSyumoku);
                        sda_headerSyumoku.Fill(table_headerSyumoku);

                        // 先頭の種目No
                        string first = "";
                        // "first" stays "" when the event has no sub-events, and that empty string
                        // is still sent as @first to KonseiResult below.
                        if (table_headerSyumoku.Rows.Count > 0)
                        {
                            first = table_headerSyumoku.Rows[0]["SYUMOKUNO"].ToString();
                        }

                        if (table_headerSyumoku.Rows.Count > 0)
                        {
                            // The header order sets the column order. The loop over table_KonseiKobetu below maps
                            // each record to its cell by its position in this same table.
                            string[] arrayHeader = new string[table_headerSyumoku.Rows.Count];

                            // データの内容分ループ
                            for (int lngRow = 0; lngRow < table_headerSyumoku.Rows.Count; lngRow++)
                            {
                                DataRow row_headerSyumoku = table_headerSyumoku.Rows[lngRow];
                                // lngRow is also the column index that marks for this SYUMOKUNO
                                // are placed at further down.
                                arrayHeader[lngRow] = Module.ComFunc.CutKyogiMei(row_headerSyumoku["SYUMOKUMEI"].ToString());
                            }

                            htbJson["HeaderList"] = arrayHeader;
                        }
                        else
                        {
                            // With no sub-events, HeaderList is null and every competitor's
                            // KyogiKirokuList is a zero-length array.
                            htbJson["HeaderList"] = null;
                        }


                        // データ情報
                        DataTable table_KonseiResultList = new DataTable("KonseiResultList");
                        // Each row becomes one line of the page; KyogiKirokuList holds a string[]
                        // per row, aligned index by index with HeaderList.
                        table_KonseiResultList.Columns.Add("Jyuni", typeof(string));
                        table_KonseiResultList.Columns.Add("No", typeof(string));
                        table_KonseiResultList.Columns.Add("Kyogisha", typeof(string));
                        table_KonseiResultList.Columns.Add("Shozoku", typeof(string));
                        table_KonseiResultList.Columns.Add("Sougou", typeof(string));
                        table_KonseiResultList.Columns.Add("Comment", typeof(string));
                        table_KonseiResultList.Columns.Add("KyogiKirokuList", typeof(string[]));
                        table_KonseiResultList.Columns.Add("DnsFlg", typeof(string));
                        htbJson.Add("KonseiResultList", table_KonseiResultList);


                        // SQLコマンドを作成
                        SqlCommand cmDb_KonseiResult = cnDb.CreateCommand();
                        cmDb_KonseiResult.CommandType = CommandType.StoredProcedure;
                        cmDb_KonseiResult.CommandText = "KonseiResult";

                        // パラメータを設定(検索条件を設定)
                        cmDb_KonseiResult.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        cmDb_KonseiResult.Parameters.AddWithValue("@KYOGINO", KyogiNo);
                        cmDb_KonseiResult.Parameters.AddWithValue("@first", first);

                        // データテーブルを作成
                        DataTable table_KonseiResult = new DataTable();
                        SqlDataAdapter sda_KonseiResult = new SqlDataAdapter(cmDb_KonseiResult);
                        sda_KonseiResult.Fill(table_KonseiResult);

                        // データの内容分ループ
                        foreach (DataRow row_KonseiResult in table_KonseiResult.Rows)
                        {
                            // colDns comes from the overall comment name (COMMENTMEI containing
                            // "DNS") and feeds only DnsFlg, while chkDns below comes from the
                            // sub-event rows and decides whether the total and the comment are
                            // shown.
                            string colDns = "0";
                            if (row_KonseiResult["COMMENTMEI"].ToString().IndexOf("DNS") >= 0)
                            {
                                colDns = "1";
                            }

                            // chkDns becomes "1" as soon as any sub-event row has SYUKKETU "2" and
                            // is not reset for the same competitor.
                            string chkDns = "0";

                            // SQLコマンドを作成
                            SqlCommand cmDb_KonseiKobetu = cnDb.CreateCommand();
                            cmDb_KonseiKobetu.CommandType = CommandType.StoredProcedure;
                            cmDb_KonseiKobetu.CommandText = "KonseiKobetu";

                            // パラメータを設定(検索条件を設定)
                            cmDb_KonseiKobetu.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            cmDb_KonseiKobetu.Parameters.AddWithValue("@KYOGINO", KyogiNo);
                            // One query per competitor on the shared connection: a page with N
                            // competitors runs KonseiSyumoku, KonseiResult, N KonseiKobetu calls
                            // and one Comment call per competitor that has a result comment.
                            cmDb_KonseiKobetu.Parameters.AddWithValue("@KYOGISYANO", row_KonseiResult["KYOGISYANO"].ToString());

                            // データテーブルを作成
                            DataTable table_KonseiKobetu = new DataTable();
                            SqlDataAdapter sda_KonseiKobetu = new SqlDataAdapter(cmDb_KonseiKobetu);
                            sda_KonseiKobetu.Fill(table_KonseiKobetu);

                            // Sized to the header count so positions match HeaderList; a sub-event
                            // with no KonseiKobetu row keeps null in its slot.
                            string[] KyogiKirokuList = new string[table_headerSyumoku.Rows.Count];

                            // データの内容分ループ
                            foreach (DataRow row_KonseiKobetu in table_KonseiKobetu.Rows)
                            {
                                int colNum = 0;
                                foreach (DataRow row_headerSyumoku in table_headerSyumoku.Rows)
                                {
                                    // The scan stops at the first header with the same SYUMOKUNO,
                                    // so colNum is that header's index: headers "1","2","3" and a
                                    // mark for sub-event "2" give colNum 1.
                                    if (String.Equals(row_headerSyumoku["SYUMOKUNO"].ToString(), row_KonseiKobetu["SYUMOKUNO"].ToString()))
                                    {
                                        break;
                                    }
                                    colNum = colNum + 1;
                                }

                                // Branches are tried in order: SYUKKETU "2" shows "DNS" without
                                // points whatever KIROKU holds; codes "3", "4" and "5" show NM,
                                // DNF or DSQ with points only when KIROKU is exactly "0.000";
                                // otherwise any non-empty KIROKU shows KIROKUALL and points, e.g.
                                // "12.34" and TOKUTEN "700" give "12.34<br>(700)".
                                if (String.Equals(row_KonseiKobetu["SYUKKETU"].ToString(), "2"))
                                {
                                    KyogiKirokuList[colNum] = "DNS";
                                    chkDns = "1";
                                }
                                else if (String.Equals(row_KonseiKobetu["SYUKKETU"].ToString(), "3")
                                    && String.Equals(row_KonseiKobetu["KIROKU"].ToString(), "0.000"))
                                {
                                    KyogiKirokuList[colNum] = "NM<br>(" + row_KonseiKobetu["TOKUTEN"].ToString() + ")";
                                }
                                else if (String.Equals(row_KonseiKobetu["SYUKKETU"].ToString(), "4")
                                    && String.Equals(row_KonseiKobetu["KIROKU"].ToString(), "0.000"))
                                {
                                    KyogiKirokuList[colNum] = "DNF<br>(" + row_KonseiKobetu["TOKUTEN"].ToString() + ")";
                                }
                                else if (String.Equals(row_KonseiKobetu["SYUKKETU"].ToString(), "5")
                                    && String.Equals(row_KonseiKobetu["KIROKU"].ToString(), "0.000"))
                                {
                                    KyogiKirokuList[colNum] = "DSQ<br>(" + row_KonseiKobetu["TOKUTEN"].ToString() + ")";
                                }
                                else if (!String.IsNullOrEmpty(row_KonseiKobetu["KIROKU"].ToString()))
                                {
                                    KyogiKirokuList[colNum] = row_KonseiKobetu["KIROKUALL"].ToString() + "<br>(" + row_KonseiKobetu["TOKUTEN"].ToString() + ")";
                                }
                                else
                                {
                                    // An empty KIROKU, including a DBNull column whose ToString()
                                    // is "", gives an empty cell, unlike the null left in slots
                                    // that had no row at all.
                                    KyogiKirokuList[colNum] = "";
                                }
                            }

                            // vwTokuten starts empty and stays empty when the Comment lookup
                            // returns no row.
                            string vwTokuten = "";
                            if (!String.IsNullOrEmpty(row_KonseiResult["RCOMMENT"].ToString()))
                            {
                                // Only the first comma-separated entry of RCOMMENT is looked up:
                                // "12,30" queries comment number "12".
                                string[] arrRcomment = row_KonseiResult["RCOMMENT"].ToString().Split(',');

                                // SQLコマンドを作成
                                SqlCommand cmDb_Comment = cnDb.CreateCommand();
                                cmDb_Comment.CommandType = CommandType.StoredProcedure;
                                cmDb_Comment.CommandText = "Comment";

                                // パラメータを設定(検索条件を設定)
                                cmDb_Comment.Parameters.AddWithValue("@COMMENTNO", arrRcomment[0]);

                                // データテーブルを作成
                                DataTable table_Comment = new DataTable();
                                SqlDataAdapter sda_Comment = new SqlDataAdapter(cmDb_Comment);
                                sda_Comment.Fill(table_Comment);

                                if (table_Comment.Rows.Count > 0)
                                {
                                    DataRow row_Comment = table_Comment.Rows[0];

                                    // Comment class BUNRUI "2" or "3" hides the total points; any
                                    // other class shows TOKUTEN.
                                    if (String.Equals(row_Comment["BUNRUI"].ToString(), "2")
                                        || String.Equals(row_Comment["BUNRUI"].ToString(), "3"))
                                    {
                                        vwTokuten = "";
                                    }
                                    else
                                    {
                                        vwTokuten = row_KonseiResult["TOKUTEN"].ToString();
                                    }
                                }
                            }
                            else if (String.Equals(chkDns, "1"))
                            {
                                //得点非表示
                                vwTokuten = "";
                            }
                            else
                            {
                                // With no result comment and no sub-event DNS, the total points
                                // are shown as stored.
                                vwTokuten = row_KonseiResult["TOKUTEN"].ToString();
                            }

                            string vwCom = "";
                            // The comment column shows COMMENTMEI only when there is a result
                            // comment or a sub-event DNS; otherwise it is empty even if COMMENTMEI
                            // has text.
                            if (!String.IsNullOrEmpty(row_KonseiResult["RCOMMENT"].ToString()))
                            {
                                vwCom = row_KonseiResult["COMMENTMEI"].ToString();
                            }
                            else if (String.Equals(chkDns, "1"))
                            {
                                vwCom = row_KonseiResult["COMMENTMEI"].ToString();
                            }
                            else
                            {
                                vwCom = "";
                            }

                            DataRow newRow_KonseiResultList = table_KonseiResultList.NewRow();
                            newRow_KonseiResultList["Jyuni"] = row_KonseiResult["JYUNI"].ToString();
                            newRow_KonseiResultList["No"] = row_KonseiResult["NUMBER2"].ToString();
                            // Reading and name are joined with "<br>" because the values are
                            // placed in the HTML page as markup; affiliation and marks use the
                            // same pattern.
                            newRow_KonseiResultList["Kyogisha"] = row_KonseiResult["KYOGISYAKANA"].ToString() + "<br>" + row_KonseiResult["KYOGISYAMEI"].ToString();
                            newRow_KonseiResultList["Shozoku"] = row_KonseiResult["SYOZOKUMEI"].ToString() + "<br>" + row_KonseiResult["KOJINSYOZOKUTIMEI"].ToString();
                            newRow_KonseiResultList["Sougou"] = vwTokuten;
                            newRow_KonseiResultList["Comment"] = vwCom;
                            // The array itself is stored in the cell; a new array is created per
                            // competitor, so rows never share one.
                            newRow_KonseiResultList["KyogiKirokuList"] = KyogiKirokuList;
                            newRow_KonseiResultList["DnsFlg"] = colDns;

                            // Rows keep KonseiResult's order; nothing is sorted here.
                            table_KonseiResultList.Rows.Add(newRow_KonseiResultList);

                            //キャッシュに追加する
                            if (!String.IsNullOrEmpty(row_KonseiResult["COMMENTMEI"].ToString()))
                            {
                                // COMMENTMEI may list several names separated by ","; "DNS,DQ"
                                // gives two names, each looked up on its own.
                                string[] comments = row_KonseiResult["COMMENTMEI"].ToString().Split(',');
                                for (int lngComment = 0; lngComment < comments.Length; lngComment++)
                                {
                                    // A name missing from CommentInfo gets no explanation.
                                    if (!htb_CommentSetsumei.ContainsKey(comments[lngComment]) && p_CommentInfo.GetHtbComment().ContainsKey(comments[lngComment]))
                                    {
                                        // The ContainsKey check keeps Hashtable.Add from throwing
                                        // when several competitors carry the same name.
                                        htb_CommentSetsumei.Add(comments[lngComment], p_CommentInfo.GetHtbComment()[comments[lngComment]]);
                                    }
                                }
                            }
                        }

                        string CommentSetsumei = "";

                        // Hashtable enumeration order is unspecified, so the explanations need not
                        // follow the order the names were met.
                        foreach (string strCommentMei in htb_CommentSetsumei.Keys)
                        {
                            if (!String.IsNullOrEmpty(CommentSetsumei))
                            {
                                // "、" goes only between entries: explanations "a" and "b" give
                                // "a、b", and no names give "".
                                CommentSetsumei = CommentSetsumei + "、";
                            }

                            CommentSetsumei = CommentSetsumei + ((Hashtable)htb_CommentSetsumei[strCommentMei])["CommentSetsumei"];
                        }

                        // The key is always present, with "" when no name had an explanation.
                        htbJson.Add("CommentSetsumei", CommentSetsumei);
                }

                //JSONの出力
                string strDir = "konseishukei/details/";
                // The prefix matches the link built in JsonKonseiShukei.GetData: details "7-12"
                // gives "7-12_KonseiResult.json" and "7-12_KonseiResult.html" in
                // konseishukei/details/.
                string strFilePrefix = p_strDetails + "_";
                Module.ComFunc.OutputJson(htbJson, strDir, strFilePrefix + "KonseiResult.json", p_bolForcedFlg);

                // レイアウトファイルをコピー
                Module.ComFunc.FileCopy(Module.ComDef.CNST_PATH_BASE_HTML + "KonseiShukei/KonseiResult.html",
                                        Module.ComFunc.GetPathSHtml() + strDir + strFilePrefix + "KonseiResult.html", p_bolForcedFlg);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
    }
}

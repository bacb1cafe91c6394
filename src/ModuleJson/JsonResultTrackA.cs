/*
 * Builds the track result JSON for one event round and copies its HTML page next to it. OutputJson
 * splits the hyphen-separated result key into event, round, sub number, group count, the two kubun
 * codes and a flag, then sets title, subtitle and display flags. It queries ResultTrackList for
 * every group twice, once per sort flag, turning each group that returns rows into a status row
 * with a nested result table and, when a kubun is 3 or 12, an optional lap table. Comment codes
 * seen in the results become one description string, and a linked event list is added when the
 * flag is "2".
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
    /// JSON 対象No
    ///  6 「結果一覧（トラック）」
    /// </summary>
    //==========================================================================
    public class JsonResultTrackA
    {
        // **********************************************************************
        // ==============================================================
        /// <summary>Logger用クラスの宣言</summary>
        private Logger PLogOutput;
        //==========================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p_LogOutput">Logger用クラス</param>
        //==========================================================================
        public JsonResultTrackA(ref Logger p_LogOutput)
        {
            PLogOutput = p_LogOutput;
        }
        //==========================================================================
        /// <summary>
        /// 「結果一覧（トラック）」
        /// 対象となるJSONファイルを作成する
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報</param>
        /// <param name="p_CommentInfo">コメント情報</param>
        /// <param name="p_strKeyHiduke">キー(開催日付）</param>
        /// <param name="p_strKekkaFlg">結果キー</param>
        /// <param name="p_strKyogiMei">種目名</param>
        /// <param name="p_strRound">ラウンド名</param>
        /// <param name="p_strChakudori">着取組名</param>
        /// <param name="p_htbKumiShoshuJikan">招集完了時刻</param>
        /// <param name="p_bolForcedFlg">強制出力フラグ</param>
        //==========================================================================
        public void OutputJson(
            TaikaiInfo p_TaikaiInfo,
            CommentInfo p_CommentInfo,
            string p_strKeyHiduke,
            string p_strKekkaFlg,
            string p_strKyogiMei,
            string p_strRound,
            string p_strChakudori,
            Hashtable p_htbKumiShoshuJikan,
            Boolean p_bolForcedFlg = false)
        {
            // Any exception, including a malformed key or a failed query, is rethrown to the
            // caller.
            try
            {
                // 結果List配列
                Hashtable htbJsonParam = new Hashtable();

                // 「キー」の文字列配列変換
                string[] strKeys = p_strKekkaFlg.Split('-');

                // 競技番号
                string strKyogiNo = strKeys[1];
                // ラウンド番号
                string strRoundNo = strKeys[2];
                // 番組番号
                string strSubNo = strKeys[3];
                // 組数
                string strKumiSu = strKeys[4];
                // 種別区分
                string strSyumokuKubun = strKeys[5];
                // 種目区分
                string strSubSyumokuKubun = strKeys[6];
                // 歴代フラグ
                string strRekidaiFlg = strKeys[7];

                // サブ記録区分
                string strSubKirokuKubun = "0";
                // The key needs at least eight hyphen-separated parts (index 0 to 7); the sub
                // record class at index 8 is optional and defaults to "0". A shorter key throws
                // IndexOutOfRangeException above.
                if (strKeys.Length >= 9)
                {
                    strSubKirokuKubun = strKeys[8];
                }
                // With a key such as "R-101-2-1-3-1-0-2", KyogiNo is "101", RoundNo "2", SubNo
                // "1", the group count 3, strSyumokuKubun "1", strSubSyumokuKubun "0" and the flag
                // "2"; index 0 is not used.
                htbJsonParam.Add("KyogiNo", strKyogiNo);
                htbJsonParam.Add("SubNo", strSubNo);
                // DetailKey is the meet number and event number followed by a trailing hyphen,
                // e.g. meet 7 and event 101 give "7-101-".
                htbJsonParam.Add("DetailKey", p_TaikaiInfo.GetPTaikaino() + "-" + strKyogiNo + "-");

                // The date key is formatted by ComFunc.FormatDate and wrapped in full-width
                // parentheses after the title text.
                htbJsonParam.Add("Title", "結果一覧（" + ComFunc.FormatDate(p_strKeyHiduke) + "）");

                // A 着取組名 of exactly "-" means none; otherwise it is appended after the round, each
                // part separated by a full-width space.
                if (string.Equals(p_strChakudori, "-"))
                {
                    htbJsonParam.Add("SubTitle", p_strKyogiMei + "　" + p_strRound);
                }
                else
                {
                    htbJsonParam.Add("SubTitle", p_strKyogiMei + "　" + p_strRound + "　" + p_strChakudori);
                }

                // TokutenFlg is "1" only when strSyumokuKubun is "8"; the same test later decides
                // whether each result row gets a points value from EXTEND3.
                if (string.Equals(strSyumokuKubun, "8"))
                {
                    htbJsonParam.Add("TokutenFlg", "1");
                }
                else
                {
                    htbJsonParam.Add("TokutenFlg", "0");
                }

                // 種別区分が3または12の場合はﾘｱｸｼｮﾝﾀｲﾑを表示しない
                if (string.Equals(strSyumokuKubun, "3") || string.Equals(strSyumokuKubun, "12"))
                {
                    // For strSyumokuKubun 3 or 12 the ReactionTime setting is not read at all.
                    htbJsonParam.Add("ReactionTimeDispFlg", "0");
                }
                else
                {
                    // 「リアクションタイム管理：使用する」
                    string strReactionTime = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "ReactionTime");

                    // Only a setting value of exactly "1" turns the column on; any other value
                    // gives "0".
                    if (string.Equals(strReactionTime, "1"))
                    {
                        htbJsonParam.Add("ReactionTimeDispFlg", "1");
                    }
                    else
                    {
                        htbJsonParam.Add("ReactionTimeDispFlg", "0");
                    }
                }

                // データベース接続
                using (SqlConnection cnDb = new SqlConnection(ComFunc.GetConnectionString()))
                {
                    // --------------------------------------------------
                    // DBへSQL発行の準備と接続を行う
                    // --------------------------------------------------
                    cnDb.Open();

                    // --------------------------------------------------
                    // 結果の組
                    // --------------------------------------------------
                    Hashtable htbComment = new Hashtable();

                    // 結果確定区分
                    string strKekkaKakutei = "2";
                    // 成績区分
                    string strSeisekiKubun = "1";

                    // Two passes are made, SORTFLG "1" first and "2" second; each pass gets its
                    // own ResultInfo table stored under that flag string in htbKumiInfo, so the
                    // JSON holds both result sets for every group.
                    string[] strSortFlg = { strSeisekiKubun, strKekkaKakutei };

                    // 組情報
                    Hashtable htbKumiInfo = new Hashtable();

                    // 組情報作成
                    for (int i = 0; i < strSortFlg.Length; i++)
                    {
                        // The ResultInfo table gets one row per group that returned rows;
                        // ResultList holds a nested DataTable and LapInfo a Hashtable or null.
                        DataTable dtb = new DataTable("ResultInfo");
                        dtb.Columns.Add("Status", typeof(string));
                        dtb.Columns.Add("ShoshuJikan", typeof(string));
                        dtb.Columns.Add("ResultList", typeof(DataTable));
                        dtb.Columns.Add("LapInfo", typeof(Hashtable));

                        htbKumiInfo.Add(strSortFlg[i], dtb);

                        // The group count from the key is parsed on each pass; a non-numeric value
                        // throws FormatException, and "0" skips the query loop, leaving the table
                        // empty.
                        int intKumiSu = int.Parse(strKumiSu);
                        // 組情報
                        for (int cntKumi = 1; cntKumi <= intKumiSu; cntKumi++)
                        {
                            // ==========================
                            // 組毎の結果リストを検索
                            // ==========================
                            SqlCommand cmdDb = cnDb.CreateCommand();
                            // One stored-procedure call per group and pass, so three groups mean
                            // six calls; KYOGISYAFLG is always passed as "0".
                            cmdDb.CommandType = CommandType.StoredProcedure;
                            cmdDb.CommandText = "ResultTrackList";
                            cmdDb.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            cmdDb.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                            cmdDb.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                            cmdDb.Parameters.AddWithValue("@SUBNO", strSubNo);
                            cmdDb.Parameters.AddWithValue("@KUMINO", cntKumi);
                            cmdDb.Parameters.AddWithValue("@KYOGISYAFLG", "0");
                            cmdDb.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);
                            cmdDb.Parameters.AddWithValue("@SUBSYUMOKUKUBUN", strSubSyumokuKubun);
                            cmdDb.Parameters.AddWithValue("@SUBKIROKUKUBUN", strSubKirokuKubun);
                            // The current sort flag is the only parameter that differs between the
                            // two passes for the same group.
                            cmdDb.Parameters.AddWithValue("@SORTFLG", strSortFlg[i]);

                            DataTable dtbKumi = new DataTable();
                            SqlDataAdapter adapter = new SqlDataAdapter(cmdDb);
                            adapter.Fill(dtbKumi);

                            // 結果状態の取得と並び順の設定
                            if (dtbKumi.Rows.Count > 0)
                            {
                                // 対象行を取得
                                DataRow dr = dtbKumi.Rows[0];

                                // 結果状態の取得
                                string strKumiStatus = ComFunc.GetKumiStatus(
                                    dr["KYOGIFLG"].ToString(),
                                    dr["KINOUFLG"].ToString(),
                                    dr["ROLLCALLFLG"].ToString(),
                                    dr["KHOST"].ToString(),
                                    dr["RHOST"].ToString(),
                                    dr["KUMIWAKEFLG"].ToString());

                                // 結果状態によって、処理を分岐
                                DataRow[] dtRows = null;
                                // Reached only when the group returned rows, so an empty group
                                // adds no row and group numbers in ResultInfo can have gaps. The
                                // status is worked out from the first row only, and a 確定 group
                                // keeps the order the procedure returned.
                                if (string.Equals(
                                strKumiStatus, "確定"))
                                {
                                    // データベース通りの並び
                                    dtRows = dtbKumi.Select();
                                }
                                else
                                {
                                    // --------------------------------------------------
                                    // 順位が空の場合はレーン順、そうでない場合はデータベース通りの並び
                                    // --------------------------------------------------
                                    if (string.IsNullOrEmpty(dr["JYUNI"].ToString()))
                                    {
                                        // When the first row has no JYUNI the rows are sorted by
                                        // the LANE column; only that first row is checked.
                                        dtRows = dtbKumi.Select("", "LANE");
                                    }
                                    else
                                    {
                                        // A first row that already has JYUNI keeps the returned
                                        // order even though the group is not 確定.
                                        dtRows = dtbKumi.Select();
                                    }
                                }

                                // The group row is added to the table before ResultList and
                                // LapInfo are set; later assignments still reach it through
                                // newRow.
                                DataRow newRow = dtb.NewRow();
                                // Status reads group number, "組 " and the status text, e.g. group
                                // 2 gives "2組 " followed by the status.
                                newRow["Status"] = cntKumi.ToString() + "組 " + strKumiStatus;
                                // The time is looked up by group number as a string ("1", "2",
                                // ...); a missing key yields null, leaving only the label text.
                                newRow["ShoshuJikan"] = "招集完了時刻 " + p_htbKumiShoshuJikan[cntKumi.ToString()];

                                dtb.Rows.Add(newRow);

                                // A fresh ResultList table per group keeps each group's
                                // competitors separate.
                                DataTable dtbResult = new DataTable("ResultList");
                                dtbResult.Columns.Add("Lane", typeof(string));
                                dtbResult.Columns.Add("No", typeof(string));
                                dtbResult.Columns.Add("KyogishaMei", typeof(string));
                                dtbResult.Columns.Add("ShozokuMei", typeof(string));
                                dtbResult.Columns.Add("Kiroku", typeof(string));
                                dtbResult.Columns.Add("Jyuni", typeof(string));
                                dtbResult.Columns.Add("Tokuten", typeof(string));
                                dtbResult.Columns.Add("Comment", typeof(string));
                                dtbResult.Columns.Add("Tsuka", typeof(string));
                                // 2013/09/10 リアクションタイム追加
                                dtbResult.Columns.Add("ReactionTime", typeof(string));
                                // 2013/09/30 DNSの場合は文言変更
                                dtbResult.Columns.Add("DnsFlg", typeof(string));

                                // 行を列に追加
                                newRow["ResultList"] = dtbResult;

                                // Builds one output row per source row, in the order chosen above.
                                for (int intCntRow = 0; intCntRow < dtRows.Length; intCntRow++)
                                {
                                    DataRow dr2 = dtRows[intCntRow];
                                    string strTokuten = "";

                                    // 得点の場合、個人戦得点
                                    if (string.Equals(strSyumokuKubun, "8"))
                                    {
                                        // 個人戦得点     
                                        strTokuten = dr2["EXTEND3"].ToString();
                                    }

                                    // 2013/09/30 DNSの場合は文言変更
                                    string strDnsFlg = "0";
                                    // Any RCOMMENT containing DNS anywhere sets DnsFlg to "1",
                                    // e.g. "DNS" or "X,DNS".
                                    if (dr2["RCOMMENT"].ToString().IndexOf("DNS") >= 0)
                                    {
                                        strDnsFlg = "1";
                                    }
                                    else
                                    {
                                        strDnsFlg = "0";
                                    }

                                    DataRow dr3 = dtbResult.NewRow();
                                    dr3["Lane"] = dr2["LANE"].ToString();
                                    dr3["No"] = dr2["NUMBER"].ToString();
                                    dr3["KyogishaMei"] = dr2["KYOGISYAMEI"].ToString();
                                    dr3["ShozokuMei"] = dr2["SYOZOKUMEI"].ToString();
                                    // Every value is copied as a string; DBNull becomes an empty
                                    // string through ToString.
                                    dr3["Kiroku"] = dr2["KIROKU"].ToString();
                                    dr3["Jyuni"] = dr2["JYUNI"].ToString();
                                    dr3["Tokuten"] = strTokuten;
                                    dr3["Comment"] = dr2["RCOMMENT"].ToString();
                                    dr3["Tsuka"] = dr2["PLUS"].ToString();
                                    // 2013/09/10 リアクションタイム追加
                                    dr3["ReactionTime"] = dr2["EXTEND5"].ToString();
                                    // 2013/09/30 DNSの場合は文言変更
                                    dr3["DnsFlg"] = strDnsFlg;

                                    string strNenrei = "";
                                    // The ResultAppendInfo setting is read again for every result
                                    // row; "1" appends from SEINEN, "2" from GAKUNEN, and anything
                                    // else appends nothing.
                                    string strSeinengakkou = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "ResultAppendInfo");
                                    if (strSeinengakkou.Equals("1"))
                                    {
                                        strNenrei = dr2["SEINEN"].ToString();
                                        // SEINEN is cut to the two characters starting at index 2,
                                        // for example "1998" becomes "98". A value of three
                                        // characters or fewer is kept whole.
                                        if (strNenrei.Length > 3)
                                        {
                                            strNenrei = strNenrei.Substring(2, 2);
                                        }
                                    }
                                    else if (strSeinengakkou.Equals("2"))
                                    {
                                        // GAKUNEN is used exactly as returned, with no shortening.
                                        strNenrei = dr2["GAKUNEN"].ToString();
                                    }

                                    if (!string.IsNullOrEmpty(strNenrei))
                                    {
                                        // A non-empty value is wrapped in full-width parentheses,
                                        // e.g. "98" becomes "（98）", and appended to the competitor
                                        // name below.
                                        strNenrei = "（" + strNenrei + "）";
                                    }
                                    // The column holds an object, so += concatenates its text with
                                    // the suffix and stores the resulting string back.
                                    dr3["KyogishaMei"] += strNenrei;

                                    // The row is added before the comment codes are collected;
                                    // collecting them does not change it.
                                    dtbResult.Rows.Add(dr3);

                                    // コメント
                                    if (!String.IsNullOrEmpty(dr2["RCOMMENT"].ToString()))
                                    {
                                        // Each distinct comment code is collected once across all
                                        // heats and both sort flags. A code not found in
                                        // CommentInfo is left out.
                                        string[] arrComents = dr2["RCOMMENT"].ToString().Split(',');
                                        for (int intCntComment = 0; intCntComment < arrComents.Length; intCntComment++)
                                        {
                                            // Codes are split on commas without trimming, so "A,
                                            // B" looks up " B" with its leading space.
                                            if (!htbComment.ContainsKey(arrComents[intCntComment]) && p_CommentInfo.GetHtbComment().ContainsKey(arrComents[intCntComment]))
                                            {
                                                htbComment.Add(arrComents[intCntComment],
                                                    p_CommentInfo.GetHtbComment()[arrComents[intCntComment]]);
                                            }
                                        }
                                    }
                                }

                                // Lap records are built when either kubun is 3 or 12, a wider test
                                // than the reaction-time check, which looks at strSyumokuKubun
                                // alone.
                                if (string.Equals(strSyumokuKubun, "3") || string.Equals(strSyumokuKubun, "12") ||
                                    string.Equals(strSubSyumokuKubun, "3") || string.Equals(strSubSyumokuKubun, "12"))
                                {
                                    // 列に入れる
                                    Hashtable htbLapInfo = new Hashtable();
                                    // LapInfo is attached before the query and set back to null
                                    // below when no lap row has a number.
                                    newRow["LapInfo"] = htbLapInfo;

                                    htbLapInfo.Add("Status", cntKumi.ToString() + "組ラップ記録");
                                    // ==========================
                                    // ラップ記録のリストを検索
                                    // ==========================
                                    SqlCommand cmdDbLap = cnDb.CreateCommand();
                                    cmdDbLap.CommandType = CommandType.StoredProcedure;
                                    cmdDbLap.CommandText = "ResultTrackLapKiroku";
                                    cmdDbLap.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                    cmdDbLap.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                    cmdDbLap.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                    cmdDbLap.Parameters.AddWithValue("@SUBNO", strSubNo);
                                    cmdDbLap.Parameters.AddWithValue("@KUMINO", cntKumi);

                                    // 種目区分
                                    if (string.Equals(strSyumokuKubun, "8"))
                                    {
                                        // When strSyumokuKubun is "8" the lap query is filtered by
                                        // strSubSyumokuKubun instead.
                                        cmdDbLap.Parameters.AddWithValue("@SYUMOKUKUBUN", strSubSyumokuKubun);
                                    }
                                    else
                                    {
                                        cmdDbLap.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);
                                    }

                                    DataTable dtbLap = new DataTable();
                                    SqlDataAdapter adapterLap = new SqlDataAdapter(cmdDbLap);
                                    adapterLap.Fill(dtbLap);

                                    // Each output lap row keeps LAPMEI, NUMBER and the reshaped
                                    // time.
                                    DataTable dtbResultLap = new DataTable("LapList");
                                    dtbResultLap.Columns.Add("Lap", typeof(string));
                                    dtbResultLap.Columns.Add("No", typeof(string));
                                    dtbResultLap.Columns.Add("Kiroku", typeof(string));

                                    // The LapList table is placed in LapInfo first and filled by
                                    // the loop below.
                                    htbLapInfo.Add("LapList", dtbResultLap);

                                    // ナンバーのあるラップ記録が存在するか
                                    bool boolLapKiroku = false;

                                    // 各選手のラップ記録を追加
                                    foreach (DataRow dr2Lap in dtbLap.Rows)
                                    {
                                        DataRow dr3Lap = dtbResultLap.NewRow();

                                        dr3Lap["Lap"] = dr2Lap["LAPMEI"].ToString();
                                        dr3Lap["No"] = dr2Lap["NUMBER"].ToString();

                                        // The text before the first dot is split on colons and
                                        // every part equal to "0" becomes "00", then the first
                                        // fraction part is appended again; e.g. "1:0:05.3" gives
                                        // "1:00:05.3". A part such as "5" is not padded, and text
                                        // after a second dot is dropped.
                                        string strLapKiroku = ComFunc.BrReplace(dr2Lap["KIROKU"].ToString());
                                        string[] strLapKirokus = strLapKiroku.Split('.');
                                        string[] strLaps = strLapKirokus[0].Split(':');
                                        for (int j = 0; j < strLaps.Length; j++)
                                        {
                                            if (strLaps[j] == "0")
                                            {
                                                strLaps[j] = "00";
                                            }
                                        }
                                        string strTime = string.Join(":", strLaps);

                                        if (strLapKirokus.Length > 1)
                                        {
                                            strTime += "." + strLapKirokus[1];
                                        }

                                        dr3Lap["Kiroku"] = strTime;

                                        dtbResultLap.Rows.Add(dr3Lap);

                                        // ナンバーが存在するときは、ラップ記録ありとする
                                        if (!string.IsNullOrEmpty(dr2Lap["NUMBER"].ToString()))
                                        {
                                            // One numbered lap row is enough to keep the whole
                                            // list, including its rows without a number.
                                            boolLapKiroku = true;
                                        }
                                    }

                                    // ラップ記録がないとき、nullを代入
                                    if (!boolLapKiroku)
                                    {
                                        // With no numbered lap row the filled LapList is discarded
                                        // and LapInfo becomes null.
                                        newRow["LapInfo"] = null;
                                    }
                                }
                                else
                                {
                                    // ラップ記録の対象外のとき、nullを代入
                                    newRow["LapInfo"] = null;
                                }
                            }
                        }
                    }
                    // htbKumiInfo holds the two ResultInfo tables, keyed "1" and "2" by sort flag.
                    htbJsonParam.Add("ResultInfo", htbKumiInfo);

                    // ==========================
                    // コメント説明の文字列
                    // ==========================
                    string strCommentSetsumei = "";
                    foreach (string strKeyCom in htbComment.Keys)
                    {
                        // Descriptions are joined with the Japanese comma "、"; with no comments
                        // the stored value is an empty string.
                        if (!String.IsNullOrEmpty(strCommentSetsumei)) strCommentSetsumei += "、";

                        // Descriptions follow Hashtable key order, which is not the order the
                        // comments appeared in.
                        strCommentSetsumei += ((Hashtable)htbComment[strKeyCom])["CommentSetsumei"];
                    }

                    htbJsonParam.Add("CommentSetsumei", strCommentSetsumei);

                    // ==========================
                    // 連携競技会リストの取得
                    // ==========================
                    if (string.Equals(strRekidaiFlg, "2"))
                    {
                        // Only a flag of "2" triggers the linked-event query, filtered by meet,
                        // event, round and sub number.
                        SqlCommand cmdDbRenkei = cnDb.CreateCommand();
                        cmdDbRenkei.CommandType = CommandType.StoredProcedure;
                        cmdDbRenkei.CommandText = "RekidaKirokuGattai";
                        cmdDbRenkei.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        cmdDbRenkei.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                        cmdDbRenkei.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                        cmdDbRenkei.Parameters.AddWithValue("@SUBNO", strSubNo);

                        SqlDataAdapter adapterRenkei = new SqlDataAdapter(cmdDbRenkei);
                        DataTable dtbRenkei = new DataTable();
                        adapterRenkei.Fill(dtbRenkei);
                        DataTable dtb2Renkei = new DataTable("RekidaiKyogiList");
                        dtb2Renkei.Columns.Add("KyogiNo", typeof(string));
                        dtb2Renkei.Columns.Add("KyogiMei", typeof(string));
                        htbJsonParam.Add("RekidaiKyogiList", dtb2Renkei);

                        foreach (DataRow drRenkei in dtbRenkei.Rows)
                        {
                            // Each event name is passed through ComFunc.CutKyogiMei before it is
                            // stored with its event number.
                            string strKyogiMei = ComFunc.CutKyogiMei(drRenkei["KYOGIMEI"].ToString());
                            DataRow dr2Renkei = dtb2Renkei.NewRow();
                            dr2Renkei["KyogiNo"] = drRenkei["KYOGINO"].ToString();
                            dr2Renkei["KyogiMei"] = strKyogiMei;
                            dtb2Renkei.Rows.Add(dr2Renkei);
                        }
                    }
                    else
                    {
                        // The key is still added for any other flag, with a null value.
                        htbJsonParam.Add("RekidaiKyogiList", null);
                    }
                }

                // --------------------------------------------------
                // JSONへの出力作成開始
                // --------------------------------------------------
                try
                {
                    // JSON and HTML both go under result/track/, the HTML beneath the path from
                    // ComFunc.GetPathSHtml; the copy runs only after the JSON write returned.
                    string strPath = "result/track/";

                    // Both output names share this prefix, e.g. date key D and result key K give
                    // "D_K_ResultTrackA.json" and "D_K_ResultTrackA.html".
                    string strOutSubFileName = p_strKeyHiduke + "_" + p_strKekkaFlg + "_";

                    // --------------------------------------------------
                    // Jsonファイルの出力
                    // --------------------------------------------------
                    ComFunc.OutputJson(htbJsonParam,
                                       strPath,
                                       strOutSubFileName + "ResultTrackA.json",
                                       p_bolForcedFlg
                                      );

                    // --------------------------------------------------
                    // HTMLファイルのコピー
                    // --------------------------------------------------
                    ComFunc.FileCopy(
                                       ComDef.CNST_PATH_BASE_HTML + "ResultTrack/ResultTrackA.html",
                                       ComFunc.GetPathSHtml() + strPath + strOutSubFileName + "ResultTrackA.html",
                                       p_bolForcedFlg
                                     );
                }
                catch (Exception e)
                {
                    // Rethrown unchanged to the outer catch, which also just rethrows.
                    throw e;
                }
            }
            catch (Exception err)
            {
                // No log entry is written on failure; the exception propagates to the caller.
                throw err;
            }
        }
        // **********************************************************************
    }
}

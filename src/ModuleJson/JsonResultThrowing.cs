/*
 * Collects one round's per-group results from SQL Server stored procedures and writes them as a
 * JSON file under result/throwing/, copying an HTML template beside it. OutputJson splits the
 * hyphen-separated result key into query values and opens a single connection. It reads the
 * qualifying mark for the subtitle, then runs ResultThrowList twice per group, once for each sort
 * kind. Each run fills a DataTable with six attempt columns, ties and DNS notes. Comment codes
 * from all rows become one explanation string, and a linked-event list is added when the eighth
 * key field is "2". Output happens only after all queries succeed and the connection is closed.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// 投てきJson出力処理クラス
    /// </summary>
    public class JsonResultThrowing
    {
        // ログ出力クラス
        private Logger PLogOutput;

        /// <summary>
        /// 投てき結果JSON
        /// </summary>
        public JsonResultThrowing(ref Logger p_LogOutput)
        {
            // Keeps the logger given by the caller. This is the object's only stored state, since
            // OutputJson works entirely in local variables.
            this.PLogOutput = p_LogOutput;
        }

        /// <summary>
        /// 投てき結果のJSON出力処理を行う。
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報</param>
        /// <param name="p_CommentInfo">コメント情報</param>
        /// <param name="p_strKeyHiduke">競技日付</param>
        /// <param name="p_strKekkaFlg">結果キー</param>
        /// <param name="p_strKyogiMei">競技名</param>
        /// <param name="p_strRound">ラウンド名</param>
        /// <param name="p_strChakudori">着取記録</param>
        /// <param name="p_htbKumiShoshuJikan">組別招集時間情報</param>
        /// <param name="p_bolForcedFlg">強制出力フラグ</param>
        public void OutputJson(TaikaiInfo p_TaikaiInfo, CommentInfo p_CommentInfo, string p_strKeyHiduke, string p_strKekkaFlg, string p_strKyogiMei, string p_strRound, string p_strChakudori, Hashtable p_htbKumiShoshuJikan, bool p_bolForcedFlg = false)
        {
            // This handler only rethrows. Errors from parsing, queries or file writing all reach
            // the caller, and a data error ends the call before anything is written.
            try
            {
                // Top-level JSON entries. Hashtable.Add throws on a duplicate key, so each key,
                // including those in the if/else pairs, is added once per call.
                var htbJsonList = new Hashtable();
                try
                {
                    // DB接続
                    using (SqlConnection cn = new SqlConnection(ComFunc.GetConnectionString()))
                    {
                        // DB接続オープン
                        cn.Open();

                        // 情報作成
                        var strKekkaKey = p_strKekkaFlg.Split('-');
                        // Splits the result key on '-' and skips field 0. Fewer than eight fields
                        // makes indexing throw. Example: "A-7-2-1-3-4-0-1" yields strKyogiNo "7",
                        // strRoundNo "2", strSubNo "1", strKumiSu "3", strSyumokuKubun "4",
                        // strSubSyumokuKubun "0" and strRekidaiFlg "1".
                        string strKyogiNo = strKekkaKey[1];
                        string strRoundNo = strKekkaKey[2];
                        string strSubNo = strKekkaKey[3];
                        string strKumiSu = strKekkaKey[4];  // 組数
                        string strSyumokuKubun = strKekkaKey[5];  // 種目区分
                        string strSubSyumokuKubun = strKekkaKey[6]; // サブ種目区分
                        string strRekidaiFlg = strKekkaKey[7];  // 歴代フラグ
                        string strSubKirokuKubun = "0";  // サブ記録区分
                        // A ninth field overrides the "0" default. With the example key,
                        // strSubKirokuKubun is "0".
                        if (strKekkaKey.Length >= 9) strSubKirokuKubun = strKekkaKey[8];

                        htbJsonList.Add("KyogiNo", strKyogiNo);
                        htbJsonList.Add("SubNo", strSubNo);
                        // DetailKey ends in a hyphen. For strKyogiNo "7" it is the GetPTaikaino()
                        // value followed by "-7-".
                        string strDetailKey = p_TaikaiInfo.GetPTaikaino() + "-" + strKyogiNo + "-";
                        htbJsonList.Add("DetailKey", strDetailKey);
                        // The title is 結果一覧 with the ComFunc.FormatDate result in full-width
                        // parentheses.
                        htbJsonList.Add("Title", "結果一覧（" + ComFunc.FormatDate(p_strKeyHiduke) + "）");

                        // SELECT
                        using (SqlCommand cmm = cn.CreateCommand())
                        {
                            cmm.CommandType = CommandType.StoredProcedure;
                            // Runs once per call, and only the first row is used, for SubTitle.
                            cmm.CommandText = "TukaKiroku";
                            cmm.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            cmm.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                            cmm.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                            cmm.Parameters.AddWithValue("@SUBNO", strSubNo);
                            cmm.Parameters.AddWithValue("@SUBSYUMOKUKUBUN", strSubSyumokuKubun);
                            cmm.Parameters.AddWithValue("@SUBKIROKUKUBUN", strSubKirokuKubun);

                            var dtbTukaKiroku = new DataTable();
                            var adpTukaKiroku = new SqlDataAdapter(cmm);
                            adpTukaKiroku.Fill(dtbTukaKiroku);

                            if (dtbTukaKiroku.Rows.Count > 0)
                            {
                                string strTsuukaSub = p_strKyogiMei + ' ' + p_strRound;
                                // The mark is added unless TUKAKIROKU's text is exactly "0.000".
                                // The test compares strings, so "0" or "0.00" still adds " 通過記録 "
                                // and KIROKU.
                                if (dtbTukaKiroku.Rows[0]["TUKAKIROKU"].ToString() != "0.000") strTsuukaSub += " 通過記録 " + dtbTukaKiroku.Rows[0]["KIROKU"];
                                htbJsonList.Add("SubTitle", strTsuukaSub);
                            }
                            else
                            {
                                // When TukaKiroku returns nothing, the subtitle keeps a trailing
                                // space after the round name.
                                htbJsonList.Add("SubTitle", p_strKyogiMei + ' ' + p_strRound + ' ');
                            }

                            // 得点が存在する場合は1:ある
                            if (strSyumokuKubun == "8")
                            {
                                // TokutenFlg "1" and a filled Tokuten column from EXTEND3 both
                                // depend on strSyumokuKubun "8". Keep the two tests in step.
                                htbJsonList.Add("TokutenFlg", "1");
                            }
                            else
                            {
                                htbJsonList.Add("TokutenFlg", "0");
                            }

                            // 欠場が存在する場合は1:ある
                            if (strSyumokuKubun != "8" && strRoundNo == "6")
                            {
                                // Needs strRoundNo "6" and a strSyumokuKubun other than "8", so
                                // this flag and TokutenFlg cannot both be "1".
                                htbJsonList.Add("KeshoFlg", "1");
                            }
                            else
                            {
                                htbJsonList.Add("KeshoFlg", "0");
                            }

                            // 単位コメント
                            Hashtable htbComment = new Hashtable();

                            // ソート展開用
                            string strSortKumiJokyo = "2"; // 結果ステータスソート 組状況優先
                            // Each sort kind is both the @SORTFLG value and the key in the group's
                            // ResultList Hashtable. Kind "1" is always queried first.
                            string strSortNaibuKakutei = "1"; // 結果ステータスソート 内部確定優先
                            string[] arrSortKind = { strSortNaibuKakutei, strSortKumiJokyo };

                            // One row per group. ResultList maps sort kind to result table, and
                            // Sort stays "2" unless a query returns the status 確定.
                            DataTable dtbResultInfo = new DataTable("ResultInfo");
                            dtbResultInfo.Columns.Add("Status", typeof(String));
                            dtbResultInfo.Columns.Add("ShoshuJikan", typeof(String));
                            dtbResultInfo.Columns.Add("ResultList", typeof(Hashtable));
                            dtbResultInfo.Columns.Add("Sort", typeof(String));

                            // int.Parse throws if the group count is not numeric and is evaluated
                            // on every iteration. "0" produces no group rows.
                            for (int intKumi = 1; intKumi <= int.Parse(strKumiSu); intKumi++)
                            {
                                DataRow dr = dtbResultInfo.NewRow();
                                dr["Status"] = intKumi + "組 ";
                                // The lookup key is the group number as text. A missing entry is
                                // null and adds nothing after the label.
                                dr["ShoshuJikan"] = "招集完了時刻 " + p_htbKumiShoshuJikan[intKumi.ToString()];
                                Hashtable htbResultList = new Hashtable();
                                dr["ResultList"] = htbResultList;
                                // These defaults stand if both queries for the group return no
                                // rows.
                                dr["Sort"] = strSortKumiJokyo;
                                dtbResultInfo.Rows.Add(dr);

                                // ソート方式の数分ループ
                                for (int intSortKind = 0; intSortKind < arrSortKind.Length; intSortKind++)
                                {
                                    // A separate table per sort kind. It is placed in
                                    // htbResultList before filling, so an empty query still yields
                                    // an empty table for that kind.
                                    DataTable dtbResult = new DataTable("ResultList");
                                    dtbResult.Columns.Add("Shigi", typeof(String));
                                    dtbResult.Columns.Add("No", typeof(String));
                                    dtbResult.Columns.Add("Kyogisha", typeof(String));
                                    dtbResult.Columns.Add("Shozoku", typeof(String));
                                    dtbResult.Columns.Add("Kiroku1", typeof(String));
                                    dtbResult.Columns.Add("Kiroku2", typeof(String));
                                    dtbResult.Columns.Add("Kiroku3", typeof(String));
                                    dtbResult.Columns.Add("Kiroku4", typeof(String));
                                    dtbResult.Columns.Add("Kiroku5", typeof(String));
                                    dtbResult.Columns.Add("Kiroku6", typeof(String));
                                    dtbResult.Columns.Add("Kiroku", typeof(String));
                                    dtbResult.Columns.Add("Jyuni", typeof(String));
                                    dtbResult.Columns.Add("Tokuten", typeof(String));
                                    dtbResult.Columns.Add("Comment", typeof(String));
                                    dtbResult.Columns.Add("Biko", typeof(String));
                                    dtbResult.Columns.Add("DnsFlg", typeof(String));

                                    htbResultList.Add(arrSortKind[intSortKind], dtbResult);

                                    // SELECT
                                    using (SqlCommand cmmResult = cn.CreateCommand())
                                    {
                                        cmmResult.CommandType = CommandType.StoredProcedure;
                                        cmmResult.CommandText = "ResultThrowList";
                                        cmmResult.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                        cmmResult.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                        cmmResult.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                        cmmResult.Parameters.AddWithValue("@SUBNO", strSubNo);
                                        // Each group is its own query. Three groups with two sort
                                        // kinds means six calls to ResultThrowList on the same
                                        // connection.
                                        cmmResult.Parameters.AddWithValue("@KUMINO", intKumi);
                                        cmmResult.Parameters.AddWithValue("@KYOGISYAFLG", "0");
                                        cmmResult.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);
                                        cmmResult.Parameters.AddWithValue("@SUBSYUMOKUKUBUN", strSubSyumokuKubun);
                                        cmmResult.Parameters.AddWithValue("@SUBKIROKUKUBUN", strSubKirokuKubun);
                                        cmmResult.Parameters.AddWithValue("@SORTFLG", arrSortKind[intSortKind]);

                                        var dtbResultWk = new DataTable();
                                        var adpResult = new SqlDataAdapter(cmmResult);
                                        adpResult.Fill(dtbResultWk);

                                        // No rows leaves this table empty and the group's Status
                                        // unchanged.
                                        if (dtbResultWk.Rows.Count > 0)
                                        {
                                            DataRow drKumi = dtbResultWk.Rows[0];
                                            // Only the first row's flags decide the status. Both
                                            // sort-kind passes recompute it, and whichever runs
                                            // last sets Status.
                                            string strStatus = ComFunc.GetKumiStatus(drKumi["KYOGIFLG"].ToString(), drKumi["KINOUFLG"].ToString(), drKumi["ROLLCALLFLG"].ToString(), drKumi["KHOST"].ToString(), drKumi["RHOST"].ToString(), drKumi["KUMIWAKEFLG"].ToString());
                                            dr["Status"] = intKumi + "組 " + strStatus;

                                            // Order: 確定 keeps the procedure's row order. A first
                                            // row with empty JYUNI triggers a LANE ascending sort.
                                            // Anything else keeps the returned order. Later rows'
                                            // JYUNI is not checked.
                                            DataRow[] dra = null;

                                            // 内部確定の場合は確定順にする
                                            if ("確定".Equals(strStatus))
                                            {
                                                dra = dtbResultWk.Select();
                                                // Sort becomes "1" on a 確定 pass and is never set
                                                // back to "2" for this group.
                                                dr["Sort"] = strSortNaibuKakutei;
                                            }
                                            else if (string.IsNullOrEmpty(drKumi["JYUNI"].ToString()))
                                            {
                                                // 順位未確定場合は試技順
                                                dra = dtbResultWk.Select("", "LANE");
                                            }
                                            else
                                            {
                                                dra = dtbResultWk.Select();
                                            }

                                            // 競技者数分ループ
                                            for (int i = 0; i < dra.Length; i++)
                                            {
                                                DataRow dtRow = dra[i];

                                                string strTokuten = "";
                                                // Without strSyumokuKubun "8", Tokuten remains
                                                // empty.
                                                if (strSyumokuKubun == "8") strTokuten = dtRow["EXTEND3"].ToString();

                                                string strBiko = "";

                                                // 同順位出力用
                                                int intDojyui = 0;
                                                // Counts rows sharing this row's non-empty JYUNI,
                                                // itself included, so 2 or more marks a tie.
                                                // Example: JYUNI 1, 1, 3 gives counts 2, 2, 1, and
                                                // only the first two get 同順位. Empty JYUNI never
                                                // matches. Cost grows with the square of group size.
                                                for (int j = 0; j < dra.Length; j++)
                                                {
                                                    DataRow dtRow1 = dra[j];
                                                    if (!string.IsNullOrEmpty(dtRow["JYUNI"].ToString()) && dtRow["JYUNI"].ToString() == dtRow1["JYUNI"].ToString())
                                                    {
                                                        intDojyui++;
                                                    }
                                                }

                                                // 同順位の場合は"同順位"とする
                                                if (intDojyui >= 2)
                                                {
                                                    strBiko = "同順位";
                                                }

                                                // 欠フラグ判定
                                                string strDnsFlg = "0";
                                                // A substring match: DNS anywhere in RCOMMENT, even
                                                // among other codes, sets DnsFlg "1" and overrides
                                                // any 同順位 note with 欠.
                                                if (dtRow["RCOMMENT"].ToString().IndexOf("DNS") >= 0)
                                                {
                                                    strDnsFlg = "1";
                                                    strBiko = "欠";
                                                }

                                                DataRow dr2 = dtbResult.NewRow();
                                                dr2["Shigi"] = dtRow["LANE"].ToString();
                                                dr2["No"] = dtRow["NUMBER"].ToString();
                                                dr2["Kyogisha"] = dtRow["KYOGISYAMEI"].ToString();
                                                dr2["Shozoku"] = dtRow["SYOZOKUMEI"].ToString();
                                                // The six attempt values come from columns named "1"
                                                // to "6". If any is missing, the indexer throws.
                                                dr2["Kiroku1"] = dtRow["1"].ToString();
                                                dr2["Kiroku2"] = dtRow["2"].ToString();
                                                dr2["Kiroku3"] = dtRow["3"].ToString();
                                                dr2["Kiroku4"] = dtRow["4"].ToString();
                                                dr2["Kiroku5"] = dtRow["5"].ToString();
                                                dr2["Kiroku6"] = dtRow["6"].ToString();
                                                dr2["Kiroku"] = dtRow["RKIROKU"].ToString();
                                                dr2["Jyuni"] = dtRow["JYUNI"].ToString();

                                                dr2["Tokuten"] = strTokuten;
                                                dr2["Comment"] = dtRow["RCOMMENT"].ToString();
                                                dr2["Biko"] = strBiko;
                                                dr2["DnsFlg"] = strDnsFlg;

                                                string strKyogishaAppend = "";
                                                // The setting is re-read for each row. Values other
                                                // than "1" or "2" add nothing to the name.
                                                string strResultAppendInfo = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "ResultAppendInfo");
                                                if (strResultAppendInfo.Equals("1"))
                                                {
                                                    strKyogishaAppend = dtRow["SEINEN"].ToString();
                                                    // Characters 3 to 4 of the birth value are taken,
                                                    // which turns "2005" into "05". A value of 3
                                                    // characters or fewer is kept whole.
                                                    if (strKyogishaAppend.Length > 3) strKyogishaAppend = strKyogishaAppend.Substring(2, 2);
                                                }
                                                else if (strResultAppendInfo.Equals("2"))
                                                {
                                                    // GAKUNEN is taken whole, with no trimming or length
                                                    // check.
                                                    strKyogishaAppend = dtRow["GAKUNEN"].ToString();
                                                }
                                                // Non-empty text gets full-width parentheses, so "3"
                                                // becomes （3）. It is then appended to the name in
                                                // Kyogisha.
                                                if (!string.IsNullOrEmpty(strKyogishaAppend)) strKyogishaAppend = "（" + strKyogishaAppend + "）";
                                                dr2["Kyogisha"] += strKyogishaAppend;

                                                dtbResult.Rows.Add(dr2);

                                                // コメント
                                                if (!string.IsNullOrEmpty(dtRow["RCOMMENT"].ToString()))
                                                {
                                                    // Codes are split on ',' and not trimmed, so " DNS"
                                                    // would not match the key "DNS". htbComment spans
                                                    // all groups and both sort kinds, and the
                                                    // ContainsKey test prevents Add from throwing on
                                                    // repeats.
                                                    string[] arrComment = dtRow["RCOMMENT"].ToString().Split(',');
                                                    // 単位コメント
                                                    for (int intCommentIdx = 0; intCommentIdx < arrComment.Length; intCommentIdx++)
                                                    {
                                                        // A code missing from the comment master gets no
                                                        // explanation.
                                                        if (!htbComment.ContainsKey(arrComment[intCommentIdx]) && p_CommentInfo.GetHtbComment().ContainsKey(arrComment[intCommentIdx]))
                                                        {
                                                            htbComment.Add(arrComment[intCommentIdx], p_CommentInfo.GetHtbComment()[arrComment[intCommentIdx]]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Added once, after all groups are filled.
                            htbJsonList.Add("ResultInfo", dtbResultInfo);

                            // コメント説明作成
                            string strCommentSetsumei = "";
                            // Hashtable enumeration order is unspecified, so the 、-joined text has
                            // no fixed order. With no codes it is empty.
                            foreach (var key in htbComment.Keys)
                            {
                                if (!string.IsNullOrEmpty(strCommentSetsumei)) strCommentSetsumei = strCommentSetsumei + "、";
                                // Master values are cast to Hashtable and must contain
                                // CommentSetsumei, or this line throws.
                                strCommentSetsumei = strCommentSetsumei + ((Hashtable)htbComment[key])["CommentSetsumei"];
                            }
                            htbJsonList.Add("CommentSetsumei", strCommentSetsumei);

                            // 連結記録
                            if (strRekidaiFlg == "2")
                            {
                                using (SqlCommand cmmRekida = cn.CreateCommand())
                                {
                                    cmmRekida.CommandType = CommandType.StoredProcedure;
                                    // This query runs only for strRekidaiFlg "2". Otherwise
                                    // RekidaiKyogiList is stored as null.
                                    cmmRekida.CommandText = "RekidaKirokuGattai";
                                    cmmRekida.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                    cmmRekida.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                    cmmRekida.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                    cmmRekida.Parameters.AddWithValue("@SUBNO", strSubNo);

                                    var dtb = new DataTable();
                                    var adp = new SqlDataAdapter(cmmRekida);
                                    adp.Fill(dtb);

                                    DataTable dtbRekidaiKyogiList = new DataTable("RekidaiKyogiList");
                                    dtbRekidaiKyogiList.Columns.Add("KyogiNo", typeof(String));
                                    dtbRekidaiKyogiList.Columns.Add("KyogiMei", typeof(String));
                                    // Added before filling. It is the same object, so rows added
                                    // in the loop appear in the output.
                                    htbJsonList.Add("RekidaiKyogiList", dtbRekidaiKyogiList);

                                    foreach (DataRow dtRow3 in dtb.Rows)
                                    {
                                        // Display names go through ComFunc.CutKyogiMei, and
                                        // KYOGINO is copied as text.
                                        string strHyojiKyogiMei = ComFunc.CutKyogiMei(dtRow3["KYOGIMEI"].ToString());
                                        DataRow dr3 = dtbRekidaiKyogiList.NewRow();
                                        dr3["KyogiNo"] = dtRow3["KYOGINO"].ToString();
                                        dr3["KyogiMei"] = strHyojiKyogiMei;
                                        dtbRekidaiKyogiList.Rows.Add(dr3);
                                    }
                                }
                            }
                            else
                            {
                                htbJsonList.Add("RekidaiKyogiList", null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // JSON出力処理
                {
                    try
                    {
                        // Reached only after the connection is disposed and every query has
                        // succeeded.
                        string strOutFilePath = @"result/throwing/";
                        // The prefix is p_strKeyHiduke, '_', the unsplit result key and '_',
                        // shared by the JSON and HTML file names.
                        string strOutFileName = p_strKeyHiduke + '_' + p_strKekkaFlg + '_';
                        // p_bolForcedFlg is forwarded unchanged to the JSON write and the template
                        // copy.
                        ComFunc.OutputJson(htbJsonList, strOutFilePath, strOutFileName + "ResultThrowing.json", p_bolForcedFlg);

                        // htmlファイルも存在しなければ作成する
                        ComFunc.FileCopy(ComDef.CNST_PATH_BASE_HTML + @"ResultThrowing/ResultThrowing.html", ComFunc.GetPathSHtml() + strOutFilePath + strOutFileName + "ResultThrowing.html", p_bolForcedFlg);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}

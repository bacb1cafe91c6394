/*
 * Builds and writes the detail page for one team contest, then copies its HTML template next to
 * it. OutputJson splits the details key into the contest number and the tally method, and reads
 * the contest's event list through TaikouKyogi. It then runs the tally procedure chosen by the
 * method. For each tally row it calls TaikouKyogibetu and places the per-event scores in slots
 * that follow the event list's order. Headers and result rows are gathered in one Hashtable, and
 * ComFunc.OutputJson writes it out.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Microsoft.VisualBasic;


namespace DRANERIO.DRANERIO.ModuleJson
{
	public class JsonTaikouResult
	{
		Module.Logger PLogOutput;

		public JsonTaikouResult(ref Module.Logger p_LogOutput)
		{
			PLogOutput = p_LogOutput;
		}

		/// <summary>
		/// JSON出力
		/// </summary>
		/// <remarks></remarks>
		public void OutputJson(Module.TaikaiInfo p_TaikaiInfo, Module.CommentInfo p_CommentInfo, string p_strDetails, bool p_bolForcedFlg = false)
		{
			try
			{
				var htbOutput = new Hashtable();
				// The key is expected as three hyphen-separated parts, e.g. "5-3-2" gives contest
				// "3" and method "2"; fewer than three parts throws here.
				string[] strDetailsSplit = p_strDetails.Split('-');
				string strTaikouNo = strDetailsSplit[1];
				string strHouhou = strDetailsSplit[2];
				htbOutput.Add("TaikosenNo", strTaikouNo);
				htbOutput.Add("SubNo", "0");
				//------対抗競技の結果出力
				using (var cn = new SqlConnection(Module.ComFunc.GetConnectionString()))
				{
					cn.Open();
					var cmd = cn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "TaikouKyogi";
					//入力パラメータ
					cmd.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
					cmd.Parameters.AddWithValue("@TAIKOSENNO", strTaikouNo);

					var dtKyogi = new DataTable();
					var da1 = new SqlDataAdapter(cmd);
					da1.Fill(dtKyogi);

					var htbHeader = new Hashtable();
					htbHeader["Jyuni"] = "順位";
					// Method 1 uses the affiliation heading; methods 2 and 3 show region names and
					// use the region heading.
					if (string.Equals(strHouhou, "1"))
					{
						htbHeader["Shozoku"] = "所属";
					}
					else if (string.Equals(strHouhou, "2"))
					{
						htbHeader["Shozoku"] = "所属地";
					}
					else if (string.Equals(strHouhou, "3"))
					{
						htbHeader["Shozoku"] = "所属地";
					}
					htbHeader["Sougou"] = "総合得点";
					htbHeader["Bonus"] = "ﾎﾞｰﾅｽ得点";
					htbHeader["Sanka"] = "参加得点";
					// The event list stays null when TaikouKyogi returns no rows.
					htbHeader["KyogiList"] = null;
					htbOutput["HeaderList"] = htbHeader;
					if (dtKyogi.Rows.Count > 0)
					{
						var dtKyogiList = new DataTable("KyogiList");
						dtKyogiList.Columns.Add("KyogiNo", typeof(string));
						dtKyogiList.Columns.Add("KyogiMei", typeof(string));
						htbHeader["KyogiList"] = dtKyogiList;
						foreach (DataRow item in dtKyogi.Rows)
						{
							var t = dtKyogiList.NewRow();
							// The row is added before its fields are set; values assigned
							// afterwards still land in the table.
							dtKyogiList.Rows.Add(t);
							t["KyogiNo"] = item["KYOGINO"].ToString();
							t["KyogiMei"] = Module.ComFunc.CutKyogiMei(item["KYOGIMEI"].ToString());
						}
					}

					var dtResult = new DataTable("TaikouResultList");
					dtResult.Columns.Add("Jyuni", typeof(string));
					dtResult.Columns.Add("Shozoku", typeof(string));
					dtResult.Columns.Add("Tokuten", typeof(string));
					dtResult.Columns.Add("Bonus", typeof(string));
					dtResult.Columns.Add("Sanka", typeof(string));
					dtResult.Columns.Add("TaikouKirokuList", typeof(string[]));
					htbOutput.Add("TaikouResultList", dtResult);

					// A procedure is chosen only for methods 1, 2 and 3; for any other method the
					// name stays empty.
					string strSyukeiSp = "";
					if (string.Equals(strHouhou, "1"))
					{
						strSyukeiSp = "SyozokuSyukei";
					}
					else if (string.Equals(strHouhou, "2"))
					{
						strSyukeiSp = "SyozokutiSyukei";
					}
					else if (string.Equals(strHouhou, "3"))
					{
						strSyukeiSp = "KozinsyozokuSyukei";
					}

					cmd = cn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = strSyukeiSp;
					//入力パラメータ
					cmd.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
					cmd.Parameters.AddWithValue("@TAIKOSENNO", strTaikouNo);

					var dtSyukei = new DataTable();
					var da2 = new SqlDataAdapter(cmd);
					da2.Fill(dtSyukei);

					foreach (DataRow rSyukei in dtSyukei.Rows)
					{
						// Only rows whose score text is exactly "0.00" are skipped; a null TOKUTEN
						// gives empty text, so that row is kept.
						if (!string.Equals(rSyukei["TOKUTEN"].ToString(), "0.00"))
						{
							cmd = cn.CreateCommand();
							cmd.CommandType = CommandType.StoredProcedure;
							cmd.CommandText = "TaikouKyogibetu";
							//入力パラメータ
							cmd.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
							cmd.Parameters.AddWithValue("@TAIKOSENNO", strTaikouNo);
							cmd.Parameters.AddWithValue("@SYUKEINO", rSyukei["SYUKEINO"].ToString());

							var dtKiroku = new DataTable();
							var daKiroku = new SqlDataAdapter(cmd);
							daKiroku.Fill(dtKiroku);

							// There is one slot per event, in TaikouKyogi order, so the columns
							// line up with the header list; events with no record keep a null
							// slot.
							var strTaikouKirokuList = new string[dtKyogi.Rows.Count];
							foreach (DataRow rKiroku in dtKiroku.Rows)
							{
								// Linear search for the event's position. For events 101, 102 and
								// 105, a record for 102 stops at index 1; a record matching no
								// event leaves the index equal to the count and is ignored.
								int intIndex = 0;
								foreach (DataRow rKyogi in dtKyogi.Rows)
								{
									if (string.Equals(rKyogi["KYOGINO"].ToString(), rKiroku["KYOGINO"].ToString()))
									{
										break;
									}
									intIndex += 1;
								}
								if (intIndex < dtKyogi.Rows.Count)
								{
									strTaikouKirokuList[intIndex] = "";
									if (!rKiroku.IsNull("TOKUTEN"))
									{
										// G29 drops trailing zeros, so 12.50 becomes "12.5".
										strTaikouKirokuList[intIndex] = ((decimal)rKiroku["TOKUTEN"]).ToString("G29");
									}
								}
							}

							string strShozoku = "";
							if (string.Equals(strHouhou, "1"))
							{
								// Method 1 shows a two-line cell: the affiliation name, then the
								// region name, joined with an HTML break.
								strShozoku = rSyukei["SYOZOKUMEI"].ToString() + "<br>" + rSyukei["SYOZOKUTIMEI"].ToString();
							}
							else if (string.Equals(strHouhou, "2"))
							{
								strShozoku = rSyukei["SYOZOKUTIMEI"].ToString();
							}
							else if (string.Equals(strHouhou, "3"))
							{
								strShozoku = rSyukei["KOJINSYOZOKUTIMEI"].ToString();
							}

							string strTokuten = "";
							if (!rSyukei.IsNull("TOKUTEN"))
							{
								strTokuten = ((decimal)rSyukei["TOKUTEN"]).ToString("G29");
							}

							string strBonus = "";
							if (!rSyukei.IsNull("BONUS"))
							{
								strBonus = ((decimal)rSyukei["BONUS"]).ToString("G29");
								// A zero bonus formats as "0" under G29 and is shown blank; the
								// participation score below follows the same rule.
								if (string.Equals(strBonus, "0"))
								{
									strBonus = "";
								}
							}

							string strSanka = "";
							if (!rSyukei.IsNull("SANKA"))
							{
								strSanka = ((decimal)rSyukei["SANKA"]).ToString("G29");
								if (string.Equals(strSanka, "0"))
								{
									strSanka = "";
								}
							}

							var t = dtResult.NewRow();
							t["Jyuni"] = rSyukei["JYUNI"].ToString();
							t["Shozoku"] = strShozoku;
							t["Tokuten"] = strTokuten;
							t["Bonus"] = strBonus;
							t["Sanka"] = strSanka;
							t["TaikouKirokuList"] = strTaikouKirokuList;
							dtResult.Rows.Add(t);
						}
					}
				}

				// The files are named after the details key, e.g. "5-3-2_TaikouResult.json" under
				// taikoushukei/details/. This matches the link that GetData builds for the summary
				// list.
				string strOutPath = "taikoushukei/details/";
				string strPrefix = p_strDetails + "_";
				//ファイル出力とTAIKAIフォルダのサーバへのアップ
				Module.ComFunc.OutputJson(htbOutput, strOutPath, strPrefix + "TaikouResult.json", p_bolForcedFlg);
				//HTMLのコピー
				Module.ComFunc.FileCopy(Module.ComDef.CNST_PATH_BASE_HTML + "TaikouShukei/TaikouResult.html", Module.ComFunc.GetPathSHtml() + strOutPath + strPrefix + "TaikouResult.html", p_bolForcedFlg);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}

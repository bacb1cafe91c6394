/*
 * Produces the team contest summary list and a detail page for each contest. OutputJson calls
 * GetData to build one row per contest with its status, link and details key. It then runs the
 * detail output for every row that has a link, writes TaikouShukei.json, copies the HTML template,
 * and stores a copy of the data in TaikaiInfo. Progress goes through the delegates, and
 * cancellation is checked after each detail. Errors from the details are collected and raised only
 * after the summary has been written.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Microsoft.VisualBasic;

namespace DRANERIO.DRANERIO.ModuleJson
{
	public class JsonTaikouShukei
	{
		//更新用デリゲート
		public delegate void DelSetPgbOutput(int p_intProgress);
		public delegate void DelSetLblOutputFile(string p_strFileName);
		Module.Logger PLogOutput;

		public JsonTaikouShukei(ref Module.Logger p_LogOutput)
		{
			PLogOutput = p_LogOutput;
		}

		/// <summary>
		/// JSON出力
		/// </summary>
		/// <remarks></remarks>
		public void OutputJson(ref Module.TaikaiInfo p_TaikaiInfo, Module.CommentInfo p_CommentInfo, DelSetPgbOutput p_pgbOutputTask, DelSetLblOutputFile p_pgbOutputFileTask, System.Threading.CancellationTokenSource p_ctsOutput, bool p_bolForcedFlg = false)
		{
			try
			{
				PLogOutput.OutputLog("「対抗戦集計」\t出力開始");
				bool bolErr = false;
				//対抗戦集計
				for (int i = 0; i < 1; i++)
				{
					//---現在のレコードを取得する
					var htbOutput = GetData(p_TaikaiInfo);

					p_pgbOutputFileTask("『対抗戦集計』出力中");
					//詳細リスト
					try
					{
						DataTable dtDetails = (DataTable)htbOutput["TaikouShukeiList"];
						foreach (DataRow rowDetails in dtDetails.Rows)
						{
							// A failure in one contest's detail is logged and the rest still run;
							// the error is raised only after the summary is written. A contest
							// without a link (未集計) gets no detail page.
							try
							{
								if (!string.IsNullOrEmpty(rowDetails["Link"].ToString()))
								OutputResult(p_TaikaiInfo, p_CommentInfo, rowDetails["Details"].ToString(), p_bolForcedFlg);
							}
							catch (Exception ex)
							{
								PLogOutput.ErrorLog("「対抗戦集計」\t詳細エラー有[" + rowDetails["Details"].ToString() + "]", ex);
								bolErr = true;
							}
							//キャンセルボタンが押されたら
							if (p_ctsOutput.IsCancellationRequested)
							{
								//ループ脱出
								break;
							}
						}
						if (!bolErr)
						{
							PLogOutput.OutputLog("「対抗戦集計」\t詳細エラー無");
						}
						//キャンセルボタンが押されたら
						if (p_ctsOutput.IsCancellationRequested)
						{
							//ループ脱出
							break;
						}
					}
					catch (Exception ex)
					{
						throw ex;
					}
					finally
					{
						//プログレスバーを進める
						p_pgbOutputTask(10);
					}
					//--- JSON　TaikouShukei.json
					try
					{
						string strOutPath = "taikoushukei/";
						Module.ComFunc.OutputJson(htbOutput, strOutPath, "TaikouShukei.json", p_bolForcedFlg);
						//HTMLのコピー
						Module.ComFunc.FileCopy(Module.ComDef.CNST_PATH_BASE_HTML + "TaikouShukei/TaikouShukei.html", Module.ComFunc.GetPathSHtml() + strOutPath + "TaikouShukei.html", p_bolForcedFlg);
						//Players.jsonに対抗戦転送用として出力
						p_TaikaiInfo.SetHtbTaikou((Hashtable)htbOutput.Clone());
						PLogOutput.OutputLog("「対抗戦集計」\t一覧エラー無");
					}
					catch (Exception ex)
					{
						throw ex;
					}
					finally
					{
						//プログレスバーを進める
						p_pgbOutputTask(5);
					}
				}
				//スレのエラー検出
				if (bolErr)
				{
					//「対抗戦集計」の例外エラー
					throw new Exception("詳細出力時にエラーがありました。");
				}
			}
			catch (Exception ex)
			{
				PLogOutput.ErrorLog("「対抗戦集計」\tエラー有", ex);
				throw ex;
			}
			finally
			{
				PLogOutput.OutputLog("「対抗戦集計」\t出力終了");
			}
		}
		/// <summary>
		/// 出力する情報を取得する
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		public Hashtable GetData(Module.TaikaiInfo p_TaikaiInfo)
		{
			Hashtable htbResult = new Hashtable();
			try
			{
				using (SqlConnection cn = new SqlConnection(Module.ComFunc.GetConnectionString()))
				{
					cn.Open();
					//対抗集計を取得
					var cmd = cn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "TaikouSyukei";
					//入力パラメータ
					cmd.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
					var dtTaikouSyukei = new DataTable();
					var da1 = new SqlDataAdapter(cmd);
					da1.Fill(dtTaikouSyukei);

					var dtShukeiList = new DataTable("TaikouShukeiList");
					dtShukeiList.Columns.Add("ShukeiMei", typeof(string));
					dtShukeiList.Columns.Add("Link", typeof(string));
					dtShukeiList.Columns.Add("Details", typeof(string));
					dtShukeiList.Columns.Add("Status", typeof(string));
					htbResult.Add("TaikouShukeiList", dtShukeiList);

					//View部分出力
					foreach (DataRow rSyukei in dtTaikouSyukei.Rows)
					{
						var t = dtShukeiList.NewRow();
						dtShukeiList.Rows.Add(t);
						var shukeimei = rSyukei["SYUKEIMEI"].ToString();
						// The key is the event number, contest number and method joined by
						// hyphens; JsonTaikouResult splits it the same way. The link is relative
						// to the taikoushukei/ folder.
						var details = p_TaikaiInfo.GetPTaikaino() + "-" + rSyukei["TAIKOSENNO"].ToString() + "-" + rSyukei["HOUHOU"].ToString();
						string link = "./details/" + details + "_TaikouResult.html";
						string status = "";
						
						//対抗戦集計順位を検索
						//対抗競技の結果出力
						bool syukei = false;
						bool bolMikan = false;
						
						{
							var cmd1 = cn.CreateCommand();
							cmd1.CommandType = CommandType.StoredProcedure;
							cmd1.CommandText = "TaikouKyogi";
							//入力パラメータ
							cmd1.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
							cmd1.Parameters.AddWithValue("@TAIKOSENNO", rSyukei["TAIKOSENNO"].ToString());

							var dt = new DataTable();
							var da2 = new SqlDataAdapter(cmd1);
							da2.Fill(dt);
							// Each event counts as tallied when SYUKEI is above zero. No events or
							// none tallied gives 未集計 with no link; a mix gives 集計中; all tallied
							// gives 集計済. For example, SYUKEI values 2 and 0 give 集計中.
							foreach (DataRow rKyogi in dt.Rows)
							{
								// The cast requires SYUKEI to come back as an int column.
								if ((int)rKyogi["SYUKEI"] > 0)
								{
									syukei = true;
								}
								else
								{
									bolMikan = true;
								}
							}
						}
						//状態の取得
						if (!syukei)
						{
							//未集計
							status = "未集計";
							link = "";
						}
						else if (bolMikan)
						{
							status = "集計中";
						}
						else
						{
							status = "集計済";
						}
						//登録
						t["ShukeiMei"] = shukeimei;
						t["Link"] = link;
						t["Details"] = details;
						t["Status"] = status;

					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return htbResult;
		}
		/// <summary>
		/// 対抗戦結果を出力する
		/// </summary>
		/// <remarks></remarks>
		public void OutputResult(Module.TaikaiInfo p_TaikaiInfo, Module.CommentInfo p_CommentInfo, string p_strDetails, bool p_bolForcedFlg = false)
		{
			try
			{
				//---競技結果JSON出力
				JsonTaikouResult cls = new JsonTaikouResult(ref PLogOutput);
				cls.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strDetails, p_bolForcedFlg);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}

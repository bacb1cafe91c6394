/*
 * Runs a batch of JSON outputs on a worker thread while showing progress, then reports the result
 * and closes. The caller sets the mode and shared objects through SetInitialize before showing the
 * form. The Shown handler starts OutputMain: in all-output mode it clears and reseeds the HTML
 * output folder, runs six outputs and then the three record outputs; in record mode it runs only
 * the three. Progress and label updates from the worker reach the UI thread through SetPgbOutput
 * and SetLblOutputFile. Cancel sets a token that RunOutputs checks between outputs, so the current
 * output finishes before stopping.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using DRANERIO.DRANERIO.Module;
using DRANERIO.DRANERIO.ModuleJson;

namespace DRANERIO.DRANERIO
{
    /// <summary>
    /// 出力画面(全出力・歴代記録更新)
    /// </summary>
    public partial class TOLSMH004 : Form
    {
        #region デリゲート型宣言
        /// <summary>
        /// These delegate types let SetPgbOutput and SetLblOutputFile re-invoke themselves on the
        /// UI thread.
        /// </summary>
        private delegate void DelSetPgbOutput(int p_intProgress);
        private delegate void DelSetLblOutputFile(string p_strFileName);
        #endregion

        #region 定数
        /// <summary>
        /// 出力区分：全出力
        /// </summary>
        public static readonly int CNST_OUTPUT_FLG_ALL = 1;

        /// <summary>
        /// 出力区分：歴代記録更新
        /// </summary>
        public static readonly int CNST_OUTPUT_FLG_REKIDAI = 2;
        #endregion

        #region メンバ変数
        private int PIntOutputFlg;
        private Module.Logger PLogOutput;
        private Module.OutputStatus POutputStatus;
        private Module.TaikaiInfo PTaikaiInfo;
        private Module.CommentInfo PCommentInfo;
        /// <summary>
        /// There is one token per form instance, and once cancelled it stays cancelled. RunOutputs
        /// checks it, and it is also passed to four of the outputs.
        /// </summary>
        private CancellationTokenSource PCtsOutput = new CancellationTokenSource();
        #endregion

        #region 画面
        /// <summary>
        /// TOLSMH004コンストラクタ
        /// </summary>
        public TOLSMH004()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 画面初期処理
        /// </summary>
        /// <param name="p_intOutputFlg">出力区分(CNST_OUTPUT_FLG_ALL / CNST_OUTPUT_FLG_REKIDAI)</param>
        /// <param name="p_LogOutput">ログ出力クラス</param>
        /// <param name="p_OutputStatus">出力状態クラス</param>
        /// <param name="p_TaikaiInfo">大会情報クラス</param>
        /// <param name="p_CommentInfo">コメント情報クラス</param>
        public void SetInitialize(int p_intOutputFlg, ref Logger p_LogOutput, ref OutputStatus p_OutputStatus, ref TaikaiInfo p_TaikaiInfo, ref CommentInfo p_CommentInfo)
        {
            PIntOutputFlg = p_intOutputFlg;
            PLogOutput = p_LogOutput;
            POutputStatus = p_OutputStatus;
            PTaikaiInfo = p_TaikaiInfo;
            PCommentInfo = p_CommentInfo;

            // 進捗の最後は全出力が100(各出力の進捗の合計)、歴代記録更新が6(2×3)
            if (PIntOutputFlg == CNST_OUTPUT_FLG_ALL)
            {
                this.Text = "全出力";
                pgbOutput.Maximum = 100;
            }
            else
            {
                this.Text = "歴代記録更新";
                pgbOutput.Maximum = 6;
            }
            // Resetting Value and clearing the label leaves an empty bar until the worker reports.
            pgbOutput.Value = 0;
            lblOutputFile.Text = "";
        }

        /// <summary>
        /// Shownイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TOLSMH004_Shown(object sender, EventArgs e)
        {
            // 出力処理を別スレッドで実行し、終了後に結果を表示して画面を閉じる
            string strResult = await Task.Factory.StartNew(OutputMain);

            // The await resumes on the UI thread, so the controls below can be touched directly.
            // Cancel is disabled first, so a click during the result message cannot request
            // cancellation of work that has already finished.
            btnCancel.Enabled = false;
            if (strResult == ComMessage.CNST_MSG_I0003)
            {
                ComFunc.InformationMessage(ComMessage.CNST_MSG_I0003_TITLE, ComMessage.CNST_MSG_I0003);
            }
            else if (strResult == ComMessage.CNST_MSG_I0004)
            {
                ComFunc.InformationMessage(ComMessage.CNST_MSG_I0004_TITLE, ComMessage.CNST_MSG_I0004);
            }
            else
            {
                // Any result other than the two completion messages is an error text from
                // OutputMain, shown as it is.
                ComFunc.ErrorMessage(strResult);
            }
            this.Close();
        }

        /// <summary>
        /// btnCancelイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // 実行中の出力が終わった所で停止する
            btnCancel.Enabled = false;
            // The button stays disabled after one click, since a second request would have no
            // further effect. RunOutputs sees the request before its next output.
            PCtsOutput.Cancel();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// プログレスバーを進める
        /// </summary>
        /// <param name="p_intProgress">進捗</param>
        private void SetPgbOutput(int p_intProgress)
        {
            if (this.InvokeRequired == true)
            {
                // Invoke blocks the worker until the UI thread has applied the update, so updates
                // arrive in call order.
                this.Invoke(new DelSetPgbOutput(this.SetPgbOutput), p_intProgress);
            }
            else
            {
                // Math.Min clamps the bar: with Maximum 6 and Value 5, a step of 2 sets 6 instead
                // of going past Maximum, which ProgressBar would reject with an exception.
                pgbOutput.Value = Math.Min(pgbOutput.Maximum, pgbOutput.Value + p_intProgress);
            }
        }

        /// <summary>
        /// 出力中の内容をラベルに表示する
        /// </summary>
        /// <param name="p_strFileName">出力中の内容</param>
        private void SetLblOutputFile(string p_strFileName)
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new DelSetLblOutputFile(this.SetLblOutputFile), p_strFileName);
            }
            else
            {
                lblOutputFile.Text = p_strFileName;
            }
        }

        /// <summary>
        /// 出力処理本体
        /// </summary>
        /// <returns>結果のメッセージ(I0003:完了、I0004:キャンセル、それ以外:エラー)</returns>
        private string OutputMain()
        {
            // Record mode is any flag other than CNST_OUTPUT_FLG_ALL. strResult starts as the
            // completion message, so record mode goes straight to the record outputs below.
            bool bolAll = (PIntOutputFlg == CNST_OUTPUT_FLG_ALL);
            string strName = bolAll ? "「全出力」" : "「歴代記録更新」";
            string strResult = ComMessage.CNST_MSG_I0003;
            PLogOutput.OperationLog(strName + "\t開始");
            try
            {
                if (bolAll)
                {
                    // This flag is set only in all-output mode, and the finally block clears it on
                    // every exit from this method.
                    POutputStatus.SetPExeAllOutputFlgTrue();

                    // 出力先の旧ファイルを削除し、静的ファイルを配置する
                    this.SetLblOutputFile("『静的ファイル』出力中");
                    string strOutputPath = ComFunc.GetPathOutputHtml();
                    try
                    {
                        // CopyDirectory is told to overwrite existing files. A failure in either
                        // step returns E0023 before any JSON output is written.
                        ComFunc.DeleteFilesInFolder(strOutputPath);
                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(ComDef.CNST_PATH_OUTPUT_HTML_BASE, strOutputPath, true);
                    }
                    catch (Exception ex)
                    {
                        PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0023, ex);
                        return ComMessage.CNST_MSG_E0023;
                    }

                    // The outputs run in array order. JsonTaikai and JsonCondition get no token,
                    // so they are stopped only by the checks between outputs.
                    Action[] actOutputs =
                    {
                        () => new JsonTaikai(ref PLogOutput).OutputJson(PTaikaiInfo, SetPgbOutput, SetLblOutputFile, true),
                        () => new JsonTimeTable(ref PLogOutput).OutputJson(ref PTaikaiInfo, PCommentInfo, SetPgbOutput, SetLblOutputFile, PCtsOutput, true),
                        () => new JsonTimeraceShukei(ref PLogOutput).OutputJson(ref PTaikaiInfo, PCommentInfo, SetPgbOutput, SetLblOutputFile, PCtsOutput, true),
                        () => new JsonKonseiShukei(ref PLogOutput).OutputJson(ref PTaikaiInfo, PCommentInfo, SetPgbOutput, SetLblOutputFile, PCtsOutput, true),
                        () => new JsonTaikouShukei(ref PLogOutput).OutputJson(ref PTaikaiInfo, PCommentInfo, SetPgbOutput, SetLblOutputFile, PCtsOutput, true),
                        () => new JsonCondition(ref PLogOutput).OutputJson(PTaikaiInfo, SetPgbOutput, SetLblOutputFile, true),
                    };
                    strResult = RunOutputs(actOutputs);
                }
                // This is reached with I0004 when the first group was cancelled, which skips the
                // record outputs. In record mode it still holds the initial I0003.
                if (strResult == ComMessage.CNST_MSG_I0003)
                {
                    Action[] actRekidai =
                    {
                        () => new JsonRekidaiKiroku(ref PLogOutput).OutputJson(PTaikaiInfo, PCommentInfo, SetPgbOutput, SetLblOutputFile, true),
                        () => new JsonRekidaiKirokuKonsei(ref PLogOutput).OutputJson(PTaikaiInfo, PCommentInfo, SetPgbOutput, SetLblOutputFile, true),
                        () => new JsonRekidaiKirokuTaikou(ref PLogOutput).OutputJson(PTaikaiInfo, PCommentInfo, SetPgbOutput, SetLblOutputFile, true),
                    };
                    strResult = RunOutputs(actRekidai);
                }
            }
            catch (Exception ex)
            {
                // Any exception escaping an output becomes a mode-specific error message. The
                // message is logged with the exception and replaces the cancel or completion
                // result.
                strResult = bolAll ? ComMessage.CNST_MSG_E0016 : ComMessage.CNST_MSG_E0017;
                PLogOutput.ErrorLog(strResult, ex);
            }
            finally
            {
                POutputStatus.SetPExeAllOutputFlgFalse();
                PLogOutput.OperationLog(strName + "\t終了");
            }
            return strResult;
        }

        /// <summary>
        /// 出力を順に実行する(キャンセルは出力と出力の間で判定する)
        /// </summary>
        /// <param name="p_actOutputs">出力処理</param>
        /// <returns>I0003:完了、I0004:キャンセル</returns>
        private string RunOutputs(Action[] p_actOutputs)
        {
            foreach (Action actOutput in p_actOutputs)
            {
                // The token is checked before each output, so a cancel during an output lets that
                // output finish and stops the next one.
                if (PCtsOutput.IsCancellationRequested)
                {
                    break;
                }
                actOutput();
            }
            // The token is rechecked after the loop, so a cancel during the last output still
            // yields I0004 even though every output ran.
            return PCtsOutput.IsCancellationRequested ? ComMessage.CNST_MSG_I0004 : ComMessage.CNST_MSG_I0003;
        }
        #endregion
    }
}

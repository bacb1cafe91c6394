/*
 * Main form that shows the event name and dates and a clock, and runs a background loop that keeps
 * publishing output files. Each cycle reads timetable, timerace, combined-event and team tally
 * data, compares each row with the snapshot kept in PTaikaiInfo from the previous cycle, calls the
 * per-item OutputResult only for rows whose checked fields differ, then rewrites the list JSON and
 * stores the new snapshot. Start runs the loop on a thread-pool task through SetAutoOutputStart,
 * AutoOutput and AutoOutputMain. Stop, closing the window or a fatal error cancel PCtsOutput, and
 * when the task returns SetAutoOutputStop restores the buttons and replaces the token source. The
 * UI thread and the worker share PTaikaiInfo, PCommentInfo, POutputStatus and two boolean flags
 * that pause the loop while the HTML copy moves files.
 */
using System;
using System.IO;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections;

using DRANERIO.DRANERIO.Module;
using DRANERIO.DRANERIO.ModuleJson;

namespace DRANERIO.DRANERIO
{
    public partial class TOLSMH001 : Form
    {
        #region デリゲート型宣言
        /// <summary>
        /// Delegate shape SetLblInformation uses to re-post itself to the UI thread when it is
        /// called from the worker task.
        /// </summary>
        private delegate void DelSetLblInformation(string p_strValue);
        #endregion

        #region 定数
        #endregion

        #region プロパティ
        #endregion

        #region メンバ変数
        /// <summary>
        /// Created in the load handler only after the event data is read, so it stays null when
        /// that read fails; FormClosed and FormClosing check for null, the other handlers use it
        /// directly.
        /// </summary>
        private Module.Logger PLogOutput;
        /// <summary>
        /// Holds the running flag: SetAutoOutputStart sets it active and SetAutoOutputStop sets it
        /// inactive, and FormClosing and the HTML copy read it to decide whether they must wait for
        /// the worker.
        /// </summary>
        private Module.OutputStatus POutputStatus = new OutputStatus();
        /// <summary>
        /// Event data read at load; it also keeps the previous cycle's timetable and tally
        /// snapshots and the per-key round grouping table, which the worker reads and replaces each
        /// cycle.
        /// </summary>
        private Module.TaikaiInfo PTaikaiInfo = new TaikaiInfo();
        /// <summary>
        /// Print comments, read once at load and again at the start of every cycle, then passed to
        /// each OutputResult call.
        /// </summary>
        private Module.CommentInfo PCommentInfo = new CommentInfo();
        /// <summary>
        /// Cancellation signal polled by AutoOutputMain between rows and stages; it is never reset,
        /// so SetAutoOutputStop swaps in a new source after every run.
        /// </summary>
        private CancellationTokenSource PCtsOutput = new CancellationTokenSource();
        /// <summary>
        /// When true, FormClosing lets the close go through without asking; it is set before every
        /// close the code itself triggers.
        /// </summary>
        private bool PBolExitFlg = false;
        /// <summary>
        /// Set by the HTML copy to ask the worker to pause at the end of its current cycle; cleared
        /// by either side when the copy or the wait ends.
        /// </summary>
        private bool PBolHtmlCopyFlg = false;
        /// <summary>
        /// Set by the worker once it has reached the pause point, which is what the HTML copy waits
        /// for before moving files.
        /// </summary>
        private bool PBolAutoOutputPauseFlg = false;
        #endregion

        #region 画面
        /// <summary>
        /// TOLSMH001コンストラクタ
        /// </summary>
        public TOLSMH001()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TOLSMH001_Load(object sender, EventArgs e)
        {
            // An outer catch covers the event-data read and the logger construction, which run
            // before any logger exists.
            try
            {
                // 大会情報を取得
                bool BolResult = PTaikaiInfo.GetTaikai();

                // Without the event data the form cannot show anything, so it reports, marks the
                // close as program-initiated and closes; PLogOutput stays null on this path.
                if (BolResult == false)
                {
                    ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0020);
                    PBolExitFlg = true;
                    this.Close();
                }
                else
                {
                    // ログ出力機能
                    PLogOutput = new Logger(PTaikaiInfo);

                    // Failures from here on can be logged because the logger now exists.
                    try
                    {
                        // ログ出力(アプリケーション開始)
                        PLogOutput.OperationLog("アプリケーションを起動しました。");

                        // 設定情報DBをWEB情報出力向けに設定
                        SettingTblWebUse STW = new SettingTblWebUse();
                        // Applies the database settings used by the web output before the clock or
                        // any output runs.
                        STW.SettingsDB();

                        // タイマー開始
                        tmrTime.Start();

                        // 自動出力停止設定
                        SetAutoOutputStop();

                        // メッセージテキスト初期化
                        this.SetLblInformation("");

                        // 開始ボタン無効(初期制御)
                        btnAutoOutputStart.Enabled = false;
                        // SetAutoOutputStop just enabled Start, so this must come after it; Start
                        // stays disabled until the All Output dialog has been closed once.
                        btnAutoOutputStart.Image = global::DRANERIO.Properties.Resources.button_play_off;

                        // 大会名と大会日程を取得
                        lblTaikaiName.Text = PTaikaiInfo.GetPTaikaimei();
                        lblTaikaiNittei.Text = PTaikaiInfo.GetPKikan();

                        // 印刷物コメント取得
                        this.PCommentInfo.GetComment();
                    }
                    catch (Exception ex)
                    {
                        // The exit flag set here lets the following Close skip the confirmation in
                        // FormClosing.
                        PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0014, ex);
                        ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0014);
                        PBolExitFlg = true;
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // No logger is available in this path, so the message is appended to a file under
                // ./Log relative to the working directory; a missing Log folder makes this write
                // throw as well.
                using (StreamWriter streamWriter = new StreamWriter(@"./Log/test.log", true))
                {
                    streamWriter.Write(ex.Message);
                }
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0014);
                PBolExitFlg = true;
                this.Close();
            }
        }

        /// <summary>
        /// FormClosedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TOLSMH001_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The logger is null when loading failed before it was created, so the
            // end-of-application line is written only when it exists.
            if (PLogOutput != null)
            {
                // ログ出力(アプリケーション終了)
                PLogOutput.OperationLog("アプリケーションを終了しました。");
            }
        }

        /// <summary>
        /// FormClosingイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TOLSMH001_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Closes triggered by the code set PBolExitFlg first, so only user-initiated
                // closes are confirmed.
                if (PBolExitFlg == false)
                {
                    DialogResult drRes = ComFunc.ConfirmMessage(ComMessage.CNST_MSG_C0002_TITLE, ComMessage.CNST_MSG_C0002);
                    if (drRes == DialogResult.OK)
                    {
                        // 自動出力中
                        if(this.POutputStatus.GetPExeFlg() == OutputStatus.CNST_EXE_FLG_ACTIVE)
                        {
                            // While the worker runs, the close is postponed: the flag is set, the
                            // form is disabled and the loop cancelled, and SetAutoOutputStart
                            // calls Close again once the task returns, which then passes through
                            // this handler unasked.
                            PBolExitFlg = true;

                            // 処理無効化
                            this.Enabled = false;

                            // 自動更新一時停止
                            PCtsOutput.Cancel();

                            // Keeps the window open until the worker has stopped; the later Close
                            // completes it.
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        // The user declined, so the window stays open and nothing else changes.
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The logger may still be null if this runs during a failed load.
                if (PLogOutput != null)
                {
                    PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0014, ex);
                }
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0014);
            }
        }

        /// <summary>
        /// tmrTimeイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrTime_Tick(object sender, EventArgs e)
        {
            // The designer sets no Interval on tmrTime, so the WinForms default of 100 ms applies
            // and the label is refreshed about ten times a second.
            try
            {
                // 現在時刻を取得して表示する
                DateTime CurrentDateTime = DateTime.Now;
                // Convert.ToString formats the DateTime with the current culture, so the clock
                // text follows the system's date format.
                lblTime.Text = Convert.ToString(CurrentDateTime);
            }
            catch(Exception ex)
            {
                PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0014, ex);
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0014);
            }
        }

        /// <summary>
        /// btnAutoOutputStartイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnAutoOutputStart_Click(object sender, EventArgs e)
        {
            try
            {
                // The run starts only after the user confirms; SetAutoOutputStart returns only
                // when the loop has ended.
                DialogResult drRes = ComFunc.ConfirmMessage(ComMessage.CNST_MSG_C0001_TITLE, ComMessage.CNST_MSG_C0001);
                if (drRes == DialogResult.OK)
                {
                    // Awaiting keeps this handler suspended for the whole run while the UI stays
                    // responsive, and exceptions from the run land in this catch.
                    await this.SetAutoOutputStart();
                }
            }
            catch(Exception ex)
            {
                PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0014, ex);
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0014);
            }
        }

        /// <summary>
        /// btnAutoOutputStopイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAutoOutputStop_Click(object sender, EventArgs e)
        {
            try
            {
                // Only cancels; the loop notices at its next check, and the form is re-enabled by
                // SetAutoOutputStart after the task returns, so the window stays disabled
                // meanwhile.
                DialogResult drRes = ComFunc.ConfirmMessage(ComMessage.CNST_MSG_C0003_TITLE, ComMessage.CNST_MSG_C0003);
                if (drRes == DialogResult.OK)
                {
                    // 処理無効化
                    this.Enabled = false;

                    // 自動更新一時停止
                    PCtsOutput.Cancel();
                }
            }
            catch (Exception ex)
            {
                PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0014, ex);
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0014);
            }
        }

        /// <summary>
        /// btnExitイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExit_Click(object sender, EventArgs e)
        {
            // Goes through FormClosing, so the confirmation and the wait for a running loop apply
            // here too.
            this.Close();
        }

        /// <summary>
        /// tsmiHtmlCopyイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiHtmlCopy_Click(object sender, EventArgs e)
        {
            // Moves the generated HTML folder to a chosen location; the designer creates this menu
            // item with Visible false.
            try
            {
                // ログ出力(HTMLコピー処理開始)
                PLogOutput.OperationLog("「HTMLファイルをコピー」\t開始");

                // The source is the HTML output folder and the default target is the last copy
                // path, used as the dialog's initial selection.
                string strHtmlPath = ComFunc.GetPathOutputHtml();
                string strCopyPath = ComFunc.GetPathCopyHtml();

                // 出力先ファイル存在チェック
                if (ComFunc.IsFilesInFolder(strHtmlPath) == true)
                {
                    // 確認メッセージ
                    DialogResult drRes = ComFunc.ConfirmMessage(ComMessage.CNST_MSG_C0004_TITLE, ComMessage.CNST_MSG_C0004);
                    // Each negative answer or dialog cancel only writes a log line and leaves
                    // files untouched.
                    if (drRes == DialogResult.OK)
                    {
                        // フォルダブラウザダイアログを作成
                        FolderBrowserDialog frmFbd = new FolderBrowserDialog();

                        // ダイアログのタイトルを指定する
                        frmFbd.Description = "コピー先フォルダを選択";

                        // ルートフォルダを指定する
                        // デフォルトでDesktop
                        frmFbd.RootFolder = Environment.SpecialFolder.Desktop;

                        // 選択されているパスを指定する
                        frmFbd.SelectedPath = strCopyPath;

                        // ダイアログを表示する
                        DialogResult drResult = frmFbd.ShowDialog();
                        // The form is disabled for the whole copy and re-enabled in finally,
                        // whichever path is taken.
                        if (drResult == DialogResult.OK)
                        {
                            // ボタン無効化コピー処理中
                            this.Enabled = false;

                            // 処理中フラグON
                            bool BolExecFlg = true;

                            // 自動出力処理中の場合
                            if (POutputStatus.GetPExeFlg() == OutputStatus.CNST_EXE_FLG_ACTIVE)
                            {
                                // 自動出力処理一時停止フラグON
                                this.PBolHtmlCopyFlg = true;

                                // 自動出力処理停止完了まで待機5分間最大
                                for(int i = 0; i < 300; i++)
                                {
                                    // The worker sets the pause flag only at the end of a cycle,
                                    // after the condition JSON, so if it is in its interval sleep
                                    // the wait lasts for the rest of that sleep plus one full
                                    // cycle, capped at 300 seconds.
                                    if (this.PBolAutoOutputPauseFlg == true)
                                    {
                                        break;
                                    }
                                    // This sleep blocks the UI thread, so queued label updates and
                                    // the clock stay frozen during the wait.
                                    Thread.Sleep(1000);
                                }

                                // 終了せずにスキップ時はエラーとして制御
                                if(this.PBolAutoOutputPauseFlg != true)
                                {
                                    // After 300 one-second sleeps without the worker pausing, the
                                    // copy is abandoned and reported as an error.
                                    BolExecFlg = false;
                                }
                            }

                            // Saves the chosen folder to the ini file first, then copies the
                            // subfolder with overwrite enabled, then calls DeleteFilesInFolder on
                            // the source path.
                            if (BolExecFlg == true)
                            {
                                // コピー先パスをini設定ファイルに書き込む
                                ComIni.SetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Html", "HtmlCopyPath", frmFbd.SelectedPath);

                                // フォルダコピー
                                Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(strHtmlPath + ComDef.CNST_PATH_NANA21V, frmFbd.SelectedPath + "/" + ComDef.CNST_PATH_NANA21V, true);

                                // コピー後元ファイルを削除
                                ComFunc.DeleteFilesInFolder(strHtmlPath);

                                // ログ出力
                                PLogOutput.OutputLog("「HTMLファイルをコピー」\tコピーを実行しました。");
                                // The log records both ends of the copy.
                                PLogOutput.OutputLog("「HTMLファイルをコピー」\tコピー元：" + strHtmlPath);
                                PLogOutput.OutputLog("「HTMLファイルをコピー」\tコピー先：" + frmFbd.SelectedPath);

                                // 完了メッセージ
                                PBolHtmlCopyFlg = false;
                                // Clearing both flags lets the worker, waiting in its pause loop,
                                // go on to its interval sleep.
                                PBolAutoOutputPauseFlg = false;
                                ComFunc.InformationMessage(ComMessage.CNST_MSG_I0001_TITLE, ComMessage.CNST_MSG_I0001);
                            }
                            else
                            {
                                // ログ出力
                                PLogOutput.OutputLog("「HTMLファイルをコピー」\t" + ComMessage.CNST_MSG_E0022);

                                // エラーメッセージ
                                PBolHtmlCopyFlg = false;
                                // Also cleared on timeout so a later worker pause is not mistaken
                                // for this abandoned request.
                                PBolAutoOutputPauseFlg = false;
                                ComFunc.ExclamationMessage(ComMessage.CNST_MSG_E0022);
                            }
                        }
                        else
                        {
                            // ログ出力
                            PLogOutput.OutputLog("「HTMLファイルをコピー」\tコピーをキャンセルしました。");
                        }
                    }
                    else
                    {
                        // ログ出力
                        PLogOutput.OutputLog("「HTMLファイルをコピー」\tコピーをキャンセルしました。");
                    }
                }
                else
                {
                    // アラートメッセージ
                    ComFunc.ExclamationMessage(ComMessage.CNST_MSG_E0005);

                    // ログ出力
                    PLogOutput.OutputLog(ComMessage.CNST_MSG_E0005);
                }
            }
            catch (Exception ex)
            {
                // Resets the handshake flags so a failed copy does not leave the worker paused
                // until its 300-second limit.
                PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0014, ex);
                PBolHtmlCopyFlg = false;
                PBolAutoOutputPauseFlg = false;
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0014);
            }
            finally
            {
                // ログ出力(HTMLコピー処理終了)
                PLogOutput.OperationLog("「HTMLファイルをコピー」\t終了");
                
                // 制御解除
                this.Enabled = true;
            }
        }

        /// <summary>
        /// tsmiExitイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiExit_Click(object sender, EventArgs e)
        {
            // Same path as the Exit button, including the confirmation in FormClosing.
            this.btnExit_Click(sender, e);
        }

        /// <summary>
        /// tsmiVersionInfoイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiVersionInfo_Click(object sender, EventArgs e)
        {
            // This dialog stays reachable during a run, since only the options menu is disabled by
            // SetAutoOutputStart.
            using (TOLSMH002 frmTOLSMH002 = new TOLSMH002())
            {
                try
                {
                    // Passes the shared logger by reference.
                    frmTOLSMH002.SetInitialize(ref PLogOutput);
                    frmTOLSMH002.ShowDialog();
                }
                catch(Exception ex)
                {
                    PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0006, ex);
                    ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0006);
                }
            }
        }

        /// <summary>
        /// tsmiAllOutputイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiAllOutput_Click(object sender, System.EventArgs e)
        {
            // Reachable only while no run is active, because SetAutoOutputStart disables the
            // options menu.
            DialogResult drRes = ComFunc.ConfirmMessage(ComMessage.CNST_MSG_C0005_TITLE, ComMessage.CNST_MSG_C0005);
            if (drRes == DialogResult.OK)
            {
                using (TOLSMH004 frmTOLSMH004 = new TOLSMH004())
                {
                    try
                    {
                        // 画面初期処理
                        frmTOLSMH004.SetInitialize(TOLSMH004.CNST_OUTPUT_FLG_ALL, ref PLogOutput, ref POutputStatus, ref PTaikaiInfo, ref PCommentInfo);
                        // TOLSMH004 receives the logger, output status, event data and comments by
                        // reference, so it works on the same objects the worker uses.
                        frmTOLSMH004.ShowDialog();

                        // 開始ボタン有効
                        btnAutoOutputStart.Enabled = true;
                        // Start is enabled once the dialog closes, whatever its outcome.
                        btnAutoOutputStart.Image = global::DRANERIO.Properties.Resources.button_play_on;
                    }
                    catch (Exception ex)
                    {
                        // When the dialog throws, Start is not enabled, so a failed first All
                        // Output leaves Start disabled.
                        PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0007, ex);
                        ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0007);
                    }
                }
            }
        }

        /// <summary>
        /// 歴代記録出力
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiRekidaiOutput_Click(object sender, System.EventArgs e)
        {
            // Same dialog as All Output with the REKIDAI flag; closing it does not enable Start.
            DialogResult drRes = ComFunc.ConfirmMessage(ComMessage.CNST_MSG_C0006_TITLE, ComMessage.CNST_MSG_C0006);
            if (drRes == DialogResult.OK)
            {
                using (TOLSMH004 frmTOLSMH004 = new TOLSMH004())
                {
                    try
                    {
                        // 画面初期処理
                        frmTOLSMH004.SetInitialize(TOLSMH004.CNST_OUTPUT_FLG_REKIDAI, ref PLogOutput, ref POutputStatus, ref PTaikaiInfo, ref PCommentInfo);
                        // Shown modally with the same shared objects passed by reference.
                        frmTOLSMH004.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0008, ex);
                        ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0008);
                    }
                }
            }
        }

        /// <summary>
        /// tsmiSettingイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsmiSetting_Click(object sender, EventArgs e)
        {
            // Settings dialog, reachable only while no run is active; the worker reads the
            // interval once per run from the ini file, so a changed interval applies from the next
            // start.
            using (TOLSMH003 frmTOLSMH003 = new TOLSMH003())
            {
                try
                {
                    frmTOLSMH003.SetInitialize(ref PLogOutput);
                    frmTOLSMH003.ShowDialog();
                }
                catch(Exception ex)
                {
                    PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0009, ex);
                    ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0009);
                }
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// メッセージ欄を制御する
        /// </summary>
        /// <param name="p_strValue"></param>
        private void SetLblInformation(string p_strValue)
        {
            // Exceptions are rethrown to the caller, whose own catch logs them or, from the
            // worker, falls into the loop's handlers.
            try
            {
                // This is called from the auto-output thread as well as the UI thread. BeginInvoke
                // does not wait for the label, so the worker goes on while the UI thread waits
                // for it in the HTML copy.
                if (this.InvokeRequired == true)
                {
                    // Re-posts this same method, so the call lands in the else branch on the UI
                    // thread.
                    DelSetLblInformation Del = new DelSetLblInformation(this.SetLblInformation);
                    this.BeginInvoke(Del, p_strValue);
                }
                else
                {
                    // Only the UI thread reaches this assignment.
                    this.lblInformation.Text = p_strValue;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 自動出力を開始状態とする
        /// </summary>
        private async Task SetAutoOutputStart()
        {
            // Marks the run active, locks the buttons and options menu, awaits the worker task,
            // then restores the idle state on the UI thread; an exit requested while the loop ran
            // is completed at the end.
            try
            {
                // 自動出力開始
                POutputStatus.SetPExeFlgActive();

                // メッセージテキスト
                this.SetLblInformation("自動出力を開始");

                // ボタン制御
                btnAutoOutputStart.Enabled = false;
                btnAutoOutputStart.Image = global::DRANERIO.Properties.Resources.button_play_off;
                btnAutoOutputStop.Enabled = true;
                btnAutoOutputStop.Image = global::DRANERIO.Properties.Resources.button_stop_on;
                // Disabling the options menu keeps the output and settings dialogs from opening
                // while the worker uses the shared objects.
                tsmiOption.Enabled = false;
                tsmiAllOutput.Enabled = false;
                tsmiRekidaiOutput.Enabled = false;
                tsmiSetting.Enabled = false;

                // 自動更新処理を実施するスレッドを作る
                await this.AutoOutput();

                // 自動出力終了
                this.SetAutoOutputStop();

                // 処理無効化解除
                this.Enabled = true;

                // 終了フラグが立っていれば終了
                if (PBolExitFlg == true)
                {
                    // FormClosing set PBolExitFlg and postponed the close while the loop ran; this
                    // completes it, and FormClosing now lets it through without asking.
                    this.Close();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 自動出力を初期状態とする
        /// </summary>
        private void SetAutoOutputStop()
        {
            // Idle state used at load and after every run: Stop disabled, Start and the options
            // menu enabled.
            try
            {
                // 自動出力終了
                POutputStatus.SetPExeFlgNotActive();

                // メッセージテキスト
                this.SetLblInformation("自動出力を停止");

                // ボタン制御
                btnAutoOutputStop.Enabled = false;
                btnAutoOutputStop.Image = global::DRANERIO.Properties.Resources.button_stop_off;
                btnAutoOutputStart.Enabled = true;
                btnAutoOutputStart.Image = global::DRANERIO.Properties.Resources.button_play_on;
                tsmiOption.Enabled = true;
                tsmiAllOutput.Enabled = true;
                tsmiRekidaiOutput.Enabled = true;
                // The token source is replaced on every call, including at load when nothing has
                // been cancelled.
                tsmiSetting.Enabled = true;

                // 自動出力エラー発生時にキャンセルとなるため、再度キャンセル用インスタンスを作成
                PCtsOutput = new System.Threading.CancellationTokenSource();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 自動出力処理
        /// </summary>
        private async Task AutoOutput()
        {
            // 自動出力処理本体を別スレッドで実行する
            await Task.Factory.StartNew(AutoOutputMain);
        }

        /// <summary>
        /// 自動出力処理本体
        /// </summary>
        private void AutoOutputMain()
        {
            // Runs on a thread-pool thread; anything escaping the inner handlers ends the run and
            // cancels the token.
            try
            {
                // ログ出力(自動出力処理開始)
                PLogOutput.OperationLog("「自動出力」\t開始");

                // 自動出力処理
                ModuleJson.JsonTimeTable JsonTimeTable = new ModuleJson.JsonTimeTable(ref PLogOutput);
                ModuleJson.JsonTimeraceShukei JsonTimeraceShukei = new ModuleJson.JsonTimeraceShukei(ref PLogOutput);
                ModuleJson.JsonKonseiShukei JsonKonseiShukei = new ModuleJson.JsonKonseiShukei(ref PLogOutput);
                ModuleJson.JsonTaikouShukei JsonTaikouShukei = new ModuleJson.JsonTaikouShukei(ref PLogOutput);
                // The five output helpers are created once per run and reused in every cycle; each
                // gets the shared logger by reference.
                ModuleJson.JsonCondition JsonCondition = new ModuleJson.JsonCondition(ref PLogOutput);

                // jsonデータを取得するインターバルを取得
                int IntInterval;
                // Read once per run, in seconds; a missing or non-numeric value throws here,
                // before the loop, and ends the run through the outer catch.
                IntInterval = int.Parse(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "Interval"));

                // Each cycle handles the timetable, timerace, combined-event and team tallies in
                // turn, then always writes the condition JSON without comparison, checks the copy
                // pause, and sleeps for the interval.
                while (true)
                {
                    // Exceptions inside one cycle are handled per cycle, so the loop itself
                    // survives them.
                    try
                    {
                        // 自動更新をキャンセルしていればループ終了
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            // A cancel requested during the interval sleep ends the loop here
                            // before any new data is read.
                            break;
                        }

                        // 印刷物コメント取得
                        this.PCommentInfo.GetComment();

                        // タイムテーブル処理
                        this.SetLblInformation("タイムテーブル更新チェック中");

                        // 初期化
                        JsonTimeTable.ClearPHtbOutputInfo();

                        // タイムテーブル処理
                        Hashtable HtbJsonWkTimeTable = JsonTimeTable.GetData(PTaikaiInfo);

                        // The timetable data is grouped by this key under TimeTableList; each
                        // group holds its table rows at Shumoku_a/Seibetsu_a.
                        foreach (string strKyogiKbn in ((Hashtable)HtbJsonWkTimeTable["TimeTableList"]).Keys)
                        {
                            DataSet dsKomoku_a = (DataSet)((Hashtable)((Hashtable)((Hashtable)HtbJsonWkTimeTable["TimeTableList"])[strKyogiKbn])["Shumoku_a"])["Seibetsu_a"];
                            // Rows are processed in ascending No order.
                            DataRow[] drwTimeTable = dsKomoku_a.Tables["TimeTable"].Select(null, "No ASC");

                            // A strKyogiKbn that the previous snapshot lacks has no previous rows,
                            // so each of its rows is written.
                            Hashtable HtbTimeTableList_Pri = (Hashtable)PTaikaiInfo.GetHtbTimeTable()["TimeTableList"];
                            DataSet dsKomoku_a_Pri = HtbTimeTableList_Pri.ContainsKey(strKyogiKbn) ? (DataSet)((Hashtable)((Hashtable)HtbTimeTableList_Pri[strKyogiKbn])["Shumoku_a"])["Seibetsu_a"] : null;

                            // For each row, update the round grouping state, then write the row's
                            // output when it is new or changed.
                            for (int i = 0; i < drwTimeTable.Length; i++)
                            {
                                DataRow drTimeTableRow = drwTimeTable[i];

                                // KekkaFlg is split on '-' and fields 1 to 4 are used; fewer than
                                // five fields throw and send the cycle to the general catch, which
                                // retries after the interval. Example: "K-10-2-1-3" gives 10, 2, 1
                                // and 3.
                                string[] arrKekkaFlg = drTimeTableRow["KekkaFlg"].ToString().Split('-');
                                string strKyokuKbn = arrKekkaFlg[1];
                                string strGroupCd = arrKekkaFlg[2];
                                string strCourtCd = arrKekkaFlg[3];
                                string strRound = arrKekkaFlg[4];

                                // Per key, the table keeps allKumiwakeFlg and one flag per heat in
                                // roundKumiwake. With the example above the key is "10-2-1".
                                Hashtable HtbRoundKumiwake = PTaikaiInfo.GetHtbRoundKumiwake();
                                Hashtable HtbWkRoundKumiwake = null;
                                if (HtbRoundKumiwake.Contains(strKyokuKbn + "-" + strGroupCd + "-" + strCourtCd))
                                {
                                    HtbWkRoundKumiwake = (Hashtable)HtbRoundKumiwake[strKyokuKbn + "-" + strGroupCd + "-" + strCourtCd];
                                }
                                else
                                {
                                    // An unseen key starts with allKumiwakeFlg false and one false
                                    // entry per heat, the count taken from the fifth field:
                                    // bool[3] in the example.
                                    HtbWkRoundKumiwake = new Hashtable();
                                    HtbWkRoundKumiwake["allKumiwakeFlg"] = false;
                                    HtbWkRoundKumiwake["roundKumiwake"] = new bool[int.Parse(strRound)];
                                }
                                bool[] boolKumiwake = (bool[])HtbWkRoundKumiwake["roundKumiwake"];
                                // If the heat count in KekkaFlg changed since the entry was made,
                                // the array is resized, keeping existing entries and padding with
                                // false.
                                if (boolKumiwake.Length != int.Parse(strRound))
                                {
                                    System.Array.Resize(ref boolKumiwake, int.Parse(strRound));
                                }
                                // Kumi is 1-based: Kumi "2" with Kumiwake "全済" sets index 1,
                                // giving [false, true, false]. A Kumi above the heat count throws
                                // IndexOutOfRange and goes to the general catch.
                                boolKumiwake[int.Parse(drTimeTableRow["Kumi"].ToString()) - 1] = string.Equals(drTimeTableRow["Kumiwake"].ToString(), "全済");
                                HtbWkRoundKumiwake["roundKumiwake"] = boolKumiwake;
                                HtbRoundKumiwake[strKyokuKbn + "-" + strGroupCd + "-" + strCourtCd] = HtbWkRoundKumiwake;
                                // The modified table is written back into the shared event data so
                                // the state carries over to later rows and cycles.
                                PTaikaiInfo.SetHtbRoundKumiwake(HtbRoundKumiwake);

                                // Becomes true only when the next group's all-grouped state flips,
                                // which forces this row's output below.
                                bool boolChangeFlg = false;
                                // Looks at groups above this row's, up to 6, for the same kyoku
                                // and court. With group 2 it tries keys "10-3-1" through "10-6-1".
                                for(int intGroupCd = int.Parse(strGroupCd) + 1; intGroupCd <= 6; intGroupCd++)
                                {
                                    if (HtbRoundKumiwake.Contains(strKyokuKbn + "-" + intGroupCd.ToString() + "-" + strCourtCd))
                                    {
                                        bool boolKumiwakeFlg = true;
                                        Hashtable HtbWkRoundKumiwake2 = (Hashtable)HtbRoundKumiwake[strKyokuKbn + "-" + intGroupCd.ToString() + "-" + strCourtCd];
                                        boolKumiwake = (bool[])HtbWkRoundKumiwake2["roundKumiwake"];
                                        // The group counts as fully grouped only if every heat
                                        // flag is true; an empty array also counts as true.
                                        for(int j = 0; j < boolKumiwake.Length; j++)
                                        {
                                            if (boolKumiwake[j] == false)
                                            {
                                                boolKumiwakeFlg = false;
                                                break;
                                            }
                                        }
                                        // Only a change against the stored allKumiwakeFlg counts,
                                        // so the flip triggers output once, not every cycle.
                                        if (boolKumiwakeFlg != (bool)HtbWkRoundKumiwake2["allKumiwakeFlg"])
                                        {
                                            boolChangeFlg = true;
                                            HtbWkRoundKumiwake2["allKumiwakeFlg"] = boolKumiwakeFlg;
                                            HtbRoundKumiwake[strKyokuKbn + "-" + intGroupCd.ToString() + "-" + strCourtCd] = HtbWkRoundKumiwake2;
                                        }
                                        // Only the first later group present is checked; groups
                                        // further up are ignored.
                                        break;
                                    }
                                }

                                // Finds the same result, round and heat in the previous timetable
                                // snapshot.
                                string strFilter = "KekkaFlg = '" + drTimeTableRow["KekkaFlg"].ToString() +
                                                        "' and Round = '" + drTimeTableRow["Round"].ToString() +
                                                        "' and Kumi = '" + drTimeTableRow["Kumi"].ToString() +
                                                        "'";
                                // With no previous snapshot for this key, zero rows are used,
                                // which makes the row count as new.
                                DataRow[] drwTimeTable_Pri = dsKomoku_a_Pri == null ? new DataRow[0] : dsKomoku_a_Pri.Tables["TimeTable"].Select(strFilter, "No ASC");
                                // Written when the AutoOutput setting is "1", when the row is new,
                                // when any of the six checked fields differ from the previous row,
                                // when Host is non-empty, or when the next group's grouping state
                                // flipped; a non-empty Host therefore writes the row on every
                                // cycle.
                                if (string.Equals(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "AutoOutput"), "1") ||
                                    drwTimeTable_Pri.Length == 0 ||
                                    (drwTimeTable_Pri.Length > 0 &&
                                        (!object.Equals(drTimeTableRow["RollCall"], drwTimeTable_Pri[0]["RollCall"]) ||
                                        !object.Equals(drTimeTableRow["KyogiKekka"], drwTimeTable_Pri[0]["KyogiKekka"]) ||
                                        !object.Equals(drTimeTableRow["Kumiwake"], drwTimeTable_Pri[0]["Kumiwake"]) ||
                                        !object.Equals(drTimeTableRow["KaishiJikan"], drwTimeTable_Pri[0]["KaishiJikan"]) ||
                                        !object.Equals(drTimeTableRow["ShoushuJikan"], drwTimeTable_Pri[0]["ShoushuJikan"]) ||
                                        !object.Equals(drTimeTableRow["KyogiBasho"], drwTimeTable_Pri[0]["KyogiBasho"])) ||
                                        (!string.IsNullOrEmpty(drTimeTableRow["Host"].ToString()) || boolChangeFlg == true)))
                                {
                                    // Writes the per-result output for this row; the list JSON for
                                    // the whole timetable is written after the loop.
                                    JsonTimeTable.OutputResult(PTaikaiInfo, PCommentInfo, strKyogiKbn, drTimeTableRow["KekkaFlg"].ToString(), drTimeTableRow["KyogiMei"].ToString(), drTimeTableRow["Round"].ToString(), drTimeTableRow["Chakudori"].ToString(), false);
                                    PLogOutput.OutputLog("「競技結果一覧」\t結果一覧を出力しました。" + drTimeTableRow["KyogiMei"].ToString() + "、" + drTimeTableRow["Round"].ToString() + "、" + drTimeTableRow["Kumi"].ToString() + "、" + drTimeTableRow["KekkaFlg"].ToString());
                                }

                                // 自動更新をキャンセルしていればループ終了
                                if (PCtsOutput.IsCancellationRequested == true)
                                {
                                    // Each nested loop checks the token so a cancel stops within
                                    // one row.
                                    break;
                                }
                            }

                            // 自動更新をキャンセルしていればループ終了
                            if (PCtsOutput.IsCancellationRequested == true)
                            {
                                break;
                            }
                        }

                        // 自動更新をキャンセルしていればループ終了
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            // Breaking here skips the TimeTable.json write and the snapshot
                            // update, so the previous snapshot stays as it was.
                            break;
                        }

                        // タイムテーブルのjson出力
                        ComFunc.OutputJson(HtbJsonWkTimeTable, null, "TimeTable.json", false);
                        // Hashtable.Clone is shallow, so the stored snapshot shares its nested
                        // tables and DataSets with the data just read.
                        PTaikaiInfo.SetHtbTimeTable((Hashtable)HtbJsonWkTimeTable.Clone());

                        // Shown after every completed timetable pass, whether or not any row was
                        // written.
                        this.SetLblInformation("タイムテーブルの更新がありました");

                        // タイムレース集計の処理
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            break;
                        }

                        // メッセージテキスト
                        this.SetLblInformation("タイムレース集計更新チェック中");

                        // SQL実行
                        Hashtable HtbJsonWkTimeraceShukei = JsonTimeraceShukei.GetData(PTaikaiInfo);

                        // タイムレース集計の詳細取得
                        DataTable dtbTimeraceShukeiWk = (DataTable)HtbJsonWkTimeraceShukei["TimeraceShukeiList"];
                        // Select() with no filter returns every row of the current timerace list.
                        DataRow[] drwTimeraceShukeiWk = dtbTimeraceShukeiWk.Select();
                        // The previous snapshot must already hold a TimeraceShukeiList table;
                        // Select on a null table throws and the cycle goes to the general catch.
                        DataTable dtbTimeraceShukeiPre = (DataTable)PTaikaiInfo.GetHtbTimerace()["TimeraceShukeiList"];

                        for (int i = 0; i < drwTimeraceShukeiWk.Length; i++)
                        {
                            DataRow drTimeraceShukeiRow = drwTimeraceShukeiWk[i];

                            // Rows are matched to the previous snapshot by their Details value
                            // only.
                            string strFilter = "Details = '" + drTimeraceShukeiRow["Details"].ToString() + "'";
                            DataRow[] drwTimeraceShukeiPre = dtbTimeraceShukeiPre.Select(strFilter);

                            // A timerace detail that has a link (none while 未集計 or 未確定) is
                            // written when AutoOutput is "1", when its Details value is new, or
                            // when its status is "集計済" and either the previous status was not or
                            // the TimeraceShukei setting is "1". Once a previous entry exists,
                            // rows in any other status are not written here.
                            if (!string.IsNullOrEmpty(drTimeraceShukeiRow["Link"].ToString()) && (string.Equals(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "AutoOutput"), "1") ||
                                drwTimeraceShukeiPre.Length == 0 ||
                               (drwTimeraceShukeiPre.Length > 0 && string.Equals(drTimeraceShukeiRow["Status"].ToString(), "集計済") &&
                                    (!string.Equals(drwTimeraceShukeiPre[0]["Status"].ToString(), "集計済") || string.Equals(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "TimeraceShukei"), "1")))))
                            {
                                // With TimeraceShukei set to "1" a row that stays 集計済 is written
                                // every cycle; with "0" it is written only on the cycle it changes
                                // to 集計済.
                                JsonTimeraceShukei.OutputResult(PTaikaiInfo, PCommentInfo, drTimeraceShukeiRow["Details"].ToString(), false);
                                PLogOutput.OutputLog("「タイムレース集計詳細」\tタイムレース集計詳細を出力しました。" + drTimeraceShukeiRow["KyogiMei"].ToString() + "、" + drTimeraceShukeiRow["Details"].ToString());
                            }

                            // 自動更新をキャンセルしていればループ終了
                            if (PCtsOutput.IsCancellationRequested == true)
                            {
                                break;
                            }
                        }

                        // 自動更新をキャンセルしていればループ終了
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            break;
                        }

                        // json出力
                        ComFunc.OutputJson(HtbJsonWkTimeraceShukei, "timeraceshukei/", "TimeraceShukei.json", false);
                        // Stored as the baseline for the next cycle's comparison.
                        PTaikaiInfo.SetHtbTimerace((Hashtable)HtbJsonWkTimeraceShukei.Clone());

                        this.SetLblInformation("タイムレース集計の更新がありました");

                        // 混成集計の処理
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            break;
                        }

                        // メッセージテキスト
                        this.SetLblInformation("混成集計更新チェック中");

                        // SQL実行
                        Hashtable HtbJsonWkKonseiShukei = JsonKonseiShukei.GetData(PTaikaiInfo);

                        // 混成集計の詳細取得
                        DataTable dtbKonseiShukeiWk = (DataTable)HtbJsonWkKonseiShukei["KonseiShukeiList"];
                        // Same pattern as the timerace pass, on the combined-event list.
                        DataRow[] drwKonseiShukeiWk = dtbKonseiShukeiWk.Select();
                        // The previous combined-event snapshot is read from the shared event data.
                        DataTable dtbKonseiShukeiPre = (DataTable)PTaikaiInfo.GetHtbKonsei()["KonseiShukeiList"];

                        for (int i = 0; i < drwKonseiShukeiWk.Length; i++)
                        {
                            DataRow drKonseiShukeiRow = drwKonseiShukeiWk[i];

                            string strFilter = "Details = '" + drKonseiShukeiRow["Details"].ToString() + "'";
                            DataRow[] drwKonseiShukeiPre = dtbKonseiShukeiPre.Select(strFilter);

                            // Unlike the timerace check, a row whose status is 集計中 and which has a
                            // Link is written on every cycle, whatever the previous status.
                            if (!string.IsNullOrEmpty(drKonseiShukeiRow["Link"].ToString()) && (string.Equals(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "AutoOutput"), "1") ||
                                drwKonseiShukeiPre.Length == 0 ||
                               (drwKonseiShukeiPre.Length > 0 && string.Equals(drKonseiShukeiRow["Status"].ToString(), "集計済") &&
                                    (!string.Equals(drwKonseiShukeiPre[0]["Status"].ToString(), "集計済") || string.Equals(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "KonseiShukei"), "1"))) ||
                                string.Equals(drKonseiShukeiRow["Status"].ToString(), "集計中")))
                            {
                                JsonKonseiShukei.OutputResult(PTaikaiInfo, PCommentInfo, drKonseiShukeiRow["Details"].ToString(), false);
                                PLogOutput.OutputLog("「混成集計詳細」\t混成集計詳細を出力しました。" + drKonseiShukeiRow["KyogiMei"].ToString() + "、" + drKonseiShukeiRow["Details"].ToString());
                            }

                            // 自動更新をキャンセルしていればループ終了
                            if (PCtsOutput.IsCancellationRequested == true)
                            {
                                break;
                            }
                        }

                        // 自動更新をキャンセルしていればループ終了
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            break;
                        }

                        // json出力
                        ComFunc.OutputJson(HtbJsonWkKonseiShukei, "konseishukei/", "KonseiShukei.json", false);
                        // Becomes the comparison baseline for the next cycle.
                        PTaikaiInfo.SetHtbKonsei((Hashtable)HtbJsonWkKonseiShukei.Clone());

                        this.SetLblInformation("混成集計の更新がありました");

                        // 対抗戦集計の処理
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            break;
                        }

                        // メッセージテキスト
                        this.SetLblInformation("対抗戦集計更新チェック中");

                        // SQL実行
                        Hashtable HtbJsonWkTaikouShukei = JsonTaikouShukei.GetData(PTaikaiInfo);

                        // 対抗戦集計の詳細取得
                        DataTable dtbTaikouShukeiWk = (DataTable)HtbJsonWkTaikouShukei["TaikouShukeiList"];
                        DataRow[] drwTaikouShukeiWk = dtbTaikouShukeiWk.Select();
                        DataTable dtbTaikouShukeiPre = (DataTable)PTaikaiInfo.GetHtbTaikou()["TaikouShukeiList"];

                        for (int i = 0; i < drwTaikouShukeiWk.Length; i++)
                        {
                            DataRow drTaikouShukeiRow = drwTaikouShukeiWk[i];

                            string strFilter = "Details = '" + drTaikouShukeiRow["Details"].ToString() + "'";
                            DataRow[] drwTaikouShukeiPre = dtbTaikouShukeiPre.Select(strFilter);

                            // Same rule as the combined-event tally, including the every-cycle
                            // output while the status is 集計中, with the TaikouShukei setting.
                            if (!string.IsNullOrEmpty(drTaikouShukeiRow["Link"].ToString()) && (string.Equals(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "AutoOutput"), "1") ||
                                drwTaikouShukeiPre.Length == 0 ||
                               (drwTaikouShukeiPre.Length > 0 && string.Equals(drTaikouShukeiRow["Status"].ToString(), "集計済") &&
                                    (!string.Equals(drwTaikouShukeiPre[0]["Status"].ToString(), "集計済") || string.Equals(ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "TaikouShukei"), "1"))) ||
                                string.Equals(drTaikouShukeiRow["Status"].ToString(), "集計中")))
                            {
                                JsonTaikouShukei.OutputResult(PTaikaiInfo, PCommentInfo, drTaikouShukeiRow["Details"].ToString(), false);
                                // The log uses ShukeiMei for this tally, where the other tallies
                                // log KyogiMei.
                                PLogOutput.OutputLog("「対抗戦集計詳細」\t対抗戦集計詳細を出力しました。" + drTaikouShukeiRow["ShukeiMei"].ToString() + "、" + drTaikouShukeiRow["Details"].ToString());
                            }

                            // 自動更新をキャンセルしていればループ終了
                            if (PCtsOutput.IsCancellationRequested == true)
                            {
                                break;
                            }
                        }

                        // 自動更新をキャンセルしていればループ終了
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            break;
                        }

                        // json出力
                        ComFunc.OutputJson(HtbJsonWkTaikouShukei, "taikoushukei/", "TaikouShukei.json", false);
                        // Becomes the comparison baseline for the next cycle.
                        PTaikaiInfo.SetHtbTaikou((Hashtable)HtbJsonWkTaikouShukei.Clone());

                        this.SetLblInformation("対抗戦集計の更新がありました");

                        // コンディションの処理
                        if (PCtsOutput.IsCancellationRequested == true)
                        {
                            break;
                        }

                        // メッセージテキスト
                        this.SetLblInformation("コンディションを出力中");

                        // コンディション
                        Hashtable HtbJsonWkCondition = JsonCondition.GetData(PTaikaiInfo);

                        // jsonの出力
                        ComFunc.OutputJson(HtbJsonWkCondition, "condition/", "Condition.json", false);

                        // メッセージテキスト
                        this.SetLblInformation("コンディションを出力しました");

                        // 自動出力間隔
                        this.SetLblInformation("自動出力処理" + IntInterval + "秒間待機中");

                        // HTMLファイルコピー処理実行時には自動出力停止
                        if (PBolHtmlCopyFlg == true)
                        {
                            // Pause handshake: the flag tells the waiting HTML copy it may move
                            // files, and the worker then sleeps until the copy clears
                            // PBolHtmlCopyFlg, at most 300 seconds.
                            PBolAutoOutputPauseFlg = true;
                            for (int i = 0; i < 300; i++)
                            {
                                // This wait does not check the token, so a cancel during a copy is
                                // seen only after the copy ends or the 300 seconds pass.
                                if (this.PBolHtmlCopyFlg != true)
                                {
                                    break;
                                }
                                Thread.Sleep(1000);
                            }
                            // Both flags are cleared here too, so a copy that gave up waiting
                            // leaves no request pending for the next cycle.
                            PBolAutoOutputPauseFlg = false;
                            this.PBolHtmlCopyFlg = false;
                        }

                        // インターバルを設けて再度最新のデータを取得する
                        for (int i = 0; i < IntInterval; i++)
                        {
                            // The interval is slept in one-second steps with a token check after
                            // each, so with Interval 30 a cancel is seen within about a second
                            // instead of up to 30.
                            Thread.Sleep(1000);
                            if (PCtsOutput.IsCancellationRequested == true)
                            {
                                break;
                            }
                        }
                    }
                    catch(System.Data.SqlClient.SqlException ex)
                    {
                        // デッドロックエラーの場合はエラー無しで再度実行する
                        // それ以外は異常が発生したとして落とす
                        if (ex.Number == 1205)
                        {
                            // SQL Server error 1205 is a deadlock; it is logged and the next cycle
                            // starts at once, without the interval wait.
                            PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0015, ex);
                        }
                        else
                        {
                            // An exception thrown from a catch clause is not caught by the sibling
                            // catch below, so any other SQL error reaches the outer catch and ends
                            // the run.
                            throw ex;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure in a cycle is logged, and the loop continues with a
                        // new cycle after the interval without stopping the run.
                        PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0015, ex);
                        // Waits the interval before retrying, stopping early if cancelled.
                        for (int i = 0; i < IntInterval && PCtsOutput.IsCancellationRequested == false; i++)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Fatal path: the error dialog is raised from the worker thread, and the run then
                // ends.
                PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0015, ex);
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0015);
                // Cancelling here keeps the token consistent with the ended run; SetAutoOutputStop
                // replaces the source once the awaiting code resumes.
                PCtsOutput.Cancel();
            }
            finally
            {
                // ログ出力(自動出力処理終了)
                PLogOutput.OperationLog("「自動出力」\t終了");
            }
        }
        #endregion
    }
}

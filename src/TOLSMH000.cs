using System.Windows.Forms;

using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO
{
    /// <summary>
    /// 起動画面(スプラッシュ)
    /// </summary>
    public partial class TOLSMH000 : Form
    {
        #region 画面
        /// <summary>
        /// TOLSMH000コンストラクタ
        /// </summary>
        public TOLSMH000()
        {
            InitializeComponent();

            // アプリケーション名、バージョン、著作権表記を表示する
            lblApplicationName.Text = ComVersion.CNST_APPLICATION_NAME;
            lblVersion.Text = "Version " + ComVersion.CNST_VERSION;
            lblCopyright.Text = ComVersion.CNST_COPYRIGHT;
        }

        /// <summary>
        /// 再描画
        /// </summary>
        /// <remarks>
        /// Program.Main paints the splash with Refresh and then sleeps before any message loop
        /// runs. Where windows are mapped asynchronously (X11 under Mono) nothing is on screen
        /// yet at that point, so the pending window events are handled before painting.
        /// </remarks>
        public override void Refresh()
        {
            Application.DoEvents();
            base.Refresh();
        }
        #endregion
    }
}

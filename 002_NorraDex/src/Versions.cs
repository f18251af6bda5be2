/*
 * Login-status component: each solve checks that the support files are present in the NorraDex
 * assembly folder, writes the current port number into a named shared memory map, and reports how
 * long a token file in the temp folder stays valid. The port is static, so every instance in the
 * process shares it. The context-menu items change the port and expire the solution, which re-runs
 * SolveInstance to publish the new value and pass it to an open login dialog. BeforeSolveInstance
 * must create the map before SolveInstance writes to it.
 */
using NorraDex.Ameba_Componet;
using Grasshopper.Kernel;
using SmartPen_Lib;
using System;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Windows.Forms;

namespace NorraDex
{
    public abstract class Versions : Attribute.Ameba_Component
    {
        /// <summary>
        /// Both help paths point to the same page.
        /// </summary>
        protected Versions(string name, string category)
            : base(name, "Login", "Logs in and reports the login's time left", category, "Login")
        {
            helpPath_zh = "NorraDex.Versions.html";
            helpPath_en = "NorraDex.Versions.html";
        }

        /// <summary>
        /// processが呼び出されたときのフラグファイルのPATH
        /// </summary>
        private string tokenPath;

        /// <summary>
        /// When false, login_onAmebaLogged deletes the token file, so the next solve reports that
        /// no one is logged in.
        /// </summary>
        public bool remenber = false;

        /// <summary>
        /// Static, so one value is shared by all instances. The static constructor sets it to 156,
        /// and only the menu handlers change it.
        /// </summary>
        public static int port;

        /// <summary>
        /// Held for the component's lifetime so the named map stays open between solves.
        /// </summary>
        MemoryMappedFile file;

        //初期化
        static Versions()
        {
            port = 156;
        }

        private readonly string helpPath_zh;
        private readonly string helpPath_en;
        /// <summary>
        /// Created on the first Login_Click and reused afterwards, so each component has at most
        /// one dialog.
        /// </summary>
        internal LoginForm LoginDialog;

        /// <summary>
        /// tokenPath is only set by SolveInstance. Before the first solve it is null, File.Exists
        /// returns false, and nothing is deleted.
        /// </summary>
        private void login_onAmebaLogged(object e, EventArgs f)
        {
            if (!remenber && File.Exists(tokenPath)) File.Delete(tokenPath);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
           
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The single output carries a Japanese status message, not a numeric time.
            pManager.AddTextParameter("残り時間", "LT", "", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        /// <summary>
        /// Opens the map before the first solve and keeps it, so it exists before SolveInstance writes
        /// to it. The name is global, so another process opening the same name sees the same 32 bytes.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            //グローバルメモリを外部から書き込むために作成
            if (file == null)
                file = MemoryMappedFile.CreateOrOpen("NorraDex_MemoryV", 32, MemoryMappedFileAccess.ReadWrite);
        }

        /// <summary>
        /// A failed file check returns after its error messages are added, leaving the output unset
        /// and the port unwritten.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //エラーチェック
            if(!CheckDll())return;

            //ポートの数値を渡す
            if(LoginDialog!=null)LoginDialog.port = port;

            //ポートの書き込み
            using (BinaryWriter writer = new BinaryWriter(file.CreateViewStream()))
            {
                // Write(int) puts four little-endian bytes at offset 0 of the 32-byte map.
                // Disposing the writer also closes the view stream.
                writer.Write(port);
            }

            //テンポラリデータがあるかどうか確認
            string tokenName = @"Temp\" + Param_PortToken.token;
            // The token file sits in a Temp subfolder of the user's temp path and is named by
            // Param_PortToken.token.
            tokenPath = Path.Combine(Path.GetTempPath(), tokenName);
            FileInfo info = new FileInfo(tokenPath);

            if (info.Exists)
            {
                // A token counts as valid for one day from its last write. Written 6.5 hours ago,
                // it leaves 17.5 hours, shown as 17時間 30分. Written 25 hours ago, the span is
                // negative and the expired message is shown.
                var tokenT = TimeSpan.FromDays(1);
                var writeInterval = DateTime.Now - info.LastWriteTime;
                var time = tokenT - writeInterval;

                if (time > TimeSpan.Zero)
                {
                    DA.SetData(0, $"トークンの有効期限は  {time.Hours}時間 {time.Minutes}分 です");
                }
                else
                {
                    DA.SetData(0, "ログイン失敗 : トークン期限切れです");
                }
            }
            else
            {
                DA.SetData(0, "ログインされていません");
            }
        }

        /// <summary>
        /// 入出力のためのDLL郡をアセンブリ共通フォルダにチェック
        /// </summary>
        public bool CheckDll()
        {
            // Files are looked up in a NorraDex subfolder of Grasshopper's default assembly
            // folder.
            var f = new DirectoryInfo(Path.Combine(Grasshopper.Folders.DefaultAssemblyFolder, "NorraDex"));

            string[] needDll = new[]
            {
                "NorraDex.gha",
                "IdentityModel.dll",
                "Newtonsoft.Json.dll",
                "System.Net.Http.dll",
                "System.Security.Cryptography.Algorithms.dll",
                "System.Security.Cryptography.Encoding.dll",
                "System.Security.Cryptography.Primitives.dll",
                "System.Security.Cryptography.X509Certificates.dll",
                "IdentityModel.Client.dll",
                "SmartPen_Lib.dll",
                "netstandard.dll",
                "Ameba4n5_Ext.json",

                "MapConfig.json",
                "MapCoords.json",
                "MapDataTrans.json",
                "MapDetailData.json",

                "CadMapping.csv",
                "PenCalib.csv",
                "PenCalib.db",
                "PenCalib_16K.csv",
                "PenCalib_8K.csv"
            };
            var isOk = true;

            // Except is a set difference that compares names case-sensitively. Each missing name
            // is reported once, a file whose letter case differs counts as missing, and every
            // missing file adds its own error before false is returned.
            foreach (var file in needDll.Except(f.GetFiles().Select(fi => fi.Name))){

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "NorraDexフォルダ内に "+file +" がありません");
                isOk = false;
            }
            return isOk;
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // Login opens the dialog, and the three items below set the port to 6667, 1023 or 156.
            GH_DocumentObject.Menu_AppendItem(menu, "ログイン", Login_Click);

            GH_DocumentObject.Menu_AppendSeparator(menu);

            GH_DocumentObject.Menu_AppendItem(menu, "サンプル商会 (6667)", CustomPort_Click);

            GH_DocumentObject.Menu_AppendItem(menu, "標準 (1023)", DefaultPort_Click);

            GH_DocumentObject.Menu_AppendItem(menu, "saiyo (156)", Saiyo_Click);
        }

        /// <summary>
        /// Each port handler only updates the shared port and expires the solution. The new value
        /// reaches the memory map and any open dialog on the next solve.
        /// </summary>
        private void CustomPort_Click(object e, EventArgs args)
        {
            port = 6667;
            this.ExpireSolution(true);
        }

        private void DefaultPort_Click(object e, EventArgs args)
        {
            port = 1023;
            this.ExpireSolution(true);
        }

        private void Saiyo_Click(object e, EventArgs args)
        {
            port = 156;
            this.ExpireSolution(true);
        }

        private void Login_Click(object e, EventArgs args)
        {
            // The port is handed over when the dialog is created; later changes reach it through
            // SolveInstance.
            if (LoginDialog == null)
            {
                LoginDialog = new LoginForm(this);
                LoginDialog.port = port;
                LoginDialog.Show();
            }
            else
            {
                LoginDialog.Show();
            }

            // Show is non-modal, so this re-solve runs at once. It refreshes the status and the
            // port, not the outcome of a login still in progress.
            this.ExpireSolution(true);
        }

        protected override Bitmap Icon
        {
            get
            {
                return SolverIcons.IconResources.Login;
            }
        }
        public override Bitmap Icon_64x64
        {
            get
            {
                return SolverIcons.IconResources.GetBitmap7836();
            }
        }

        /// <summary>
        /// オフライン用ヘルプ(形式：相対パス)
        /// </summary>
        protected override string HelpPath_zh => helpPath_zh;
        protected override string HelpPath_en => helpPath_en;

        /// <summary>
        /// カスタムUIを追加
        /// </summary>
        public override void CreateAttributes()
        {
            // LoginAttributes replaces the default attributes, giving the component its custom
            // canvas UI.
            m_attributes = new LoginAttributes(this);

        }
    }
}

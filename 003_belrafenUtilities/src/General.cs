/*
 * Exposes static read-only properties for machine, user, domain and display details, read from
 * SystemInformation, environment variables, the desktop folder and Screen. Every property reads
 * its source afresh on each call and nothing is cached.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace belrafen.Utilities
{
    /// <summary>
    /// システム環境の情報を取得する静的プロパティを公開します。
    /// </summary>
    /// <remarks>
    /// このクラスは継承できません。
    /// </remarks>
    [Serializable]
    public static class General
    {
        /// <summary>コンピュータ名を取得します。</summary>
        public static string ComputerName { get { return SystemInformation.ComputerName; } }

        /// <summary>ユーザー名を取得します。</summary>
        public static string UserName { get { return SystemInformation.UserName; } }

        /// <summary>所属しているドメイン名を取得します。</summary>
        public static string DomainName { get { return Environment.GetEnvironmentVariable(domainNameKey); } }

        /// <summary>ドメインコントローラ名を取得します。</summary>
        public static string DomainControler { get { return Environment.GetEnvironmentVariable(domainControlerKey); } }

        /// <summary>ホームドライブ＋ホームパスを返します。</summary>
        public static string HomePath { get { return Environment.GetEnvironmentVariable(homeDriveKey) + Environment.GetEnvironmentVariable(homePathKey); } }

        /// <summary>デスクトップのパスを返します。</summary>
        public static string HomeDesktopPath { get { return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); } }

        /// <summary>プライマリ モニタの作業領域以外の部分のサイズを取得します。</summary>
        public static Size PrimaryMonitorSize { get { return SystemInformation.PrimaryMonitorSize; } }

        /// <summary>プライマリ モニタの作業領域のサイズを取得します。</summary>
        public static Size PrimaryMonitorMaximizedWindowSize { get { return SystemInformation.PrimaryMonitorMaximizedWindowSize; } }

        /// <summary>プライマリ スクリーンの境界を取得します。</summary>
        public static System.Drawing.Rectangle PrimaryScreenRectangle { get { return Screen.PrimaryScreen.Bounds; } }

        #region フィールド

        /// <summary>
        /// Environment variable names passed to Environment.GetEnvironmentVariable; a variable that
        /// is not set makes DomainName or DomainControler return null.
        /// </summary>
        private const string domainNameKey = "USERDOMAIN";          // ドメイン名を返す時使うキー
        private const string domainControlerKey = "LOGONSERVER";    // ドメインコントローラ名を返す時使うキー
        /// <summary>
        /// HomePath joins HOMEDRIVE and HOMEPATH, so "C:" and "\Users\sample" give
        /// "C:\Users\sample"; an unset variable adds nothing, because string concatenation treats
        /// null as empty.
        /// </summary>
        private const string homeDriveKey = "HOMEDRIVE";            // ホームドライブ名を返す時使うキー
        private const string homePathKey = "HOMEPATH";              // ホームパスを返す時使うキー

        #endregion

    }
}

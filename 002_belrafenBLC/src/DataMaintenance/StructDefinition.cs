namespace belrafen.BLC.DataMaintenance
{
    /// <summary>
    /// メンテナンスファイル種別
    /// </summary>
    public enum MaintenanceFileType
    {
        /// <summary>実行履歴</summary>
        BackupHistory,
        /// <summary>自動実行スケジュール</summary>
        BackupSchedule
    }

    /// <summary>
    /// 実施履歴一覧の配列シート列インデックス
    /// </summary>
    public enum XmlHistoryColIndex
    {
        /// <summary>バックアップ種類 0:データベース 1:プログラムファイル 2:添付ファイル</summary>
        BackupType,
        /// <summary>データベース名 バックアップ、復元対象のDB</summary>
        DatabaseName,
        /// <summary>実行内容　0:バックアップ 1:復元 2:ファイル削除 3:自動実行</summary>
        Action,
        /// <summary>実行時間　一覧表示日時の基準となる項目</summary>
        Executiontime,
        /// <summary>備考　ファイル一式、差分のみなど</summary>
        Comment,
        /// <summary>バックアップパス バックアップ先のパス</summary>
        BackupFilePath,
        /// <summary>ログファイルパス メンテナンスログが出力されたパス</summary>
        LogFilePath,
        /// <summary>成否 0:成功 1:失敗</summary>
        Result
    }

    /// <summary>
    /// バックアップ対象の種類
    /// </summary>
    public enum BackupType
    {
        /// <summary>データベース</summary>
        Database,
        /// <summary>プログラムファイル</summary>
        ProgramFile,
        /// <summary>添付ファイル</summary>
        AttachmentFile
    }

    /// <summary>
    /// スケジューリング一覧の配列シート列インデックス
    /// </summary>
    public enum XmlScheduleColIndex
    {
        /// <summary>バックアップ種類　0:データベース 1:プログラムファイル 2:添付ファイル</summary>
        Action,
        /// <summary>データベース名　スケジュール実施時のバックアップ対象データベース名 ファイルのみは「<!--ファイルのみ-->」</summary>
        DatabaseName,
        /// <summary>ログファイルバックアップ　0:未選択 1:選択 ※データベースのみ選択可 プログラム/ファイルは1を設定</summary>
        Log,
        /// <summary>インデックス再構築　0:未選択 1:選択 ※データベースのみ選択可 プログラム/ファイルは1を設定</summary>
        Index,
        /// <summary>仮想サーバ名称　未使用　ブランク固定</summary>
        VirtualServerName,
        /// <summary>間隔単位　0:時間 1:日 2:週 3:月</summary>
        IntervalType,
        /// <summary>曜日　0:日 1:月 2:火 3:水 4:木 5:金 6:土 間隔単位が「週」の場合、「月,火」のように複数選択可能</summary>
        Weeks,
        /// <summary>日　1～31まで カレンダー表示する場合は-1～-6可能</summary>
        Days,
        /// <summary>時間　HH:mm:ss形式 nullはブランク固定</summary>
        ExecutionTime,
        /// <summary>実行間隔 1:1時間間隔 2:2時間間隔 3:3時間間隔 4:4時間 6:6時間 8:8時間 12:12時間</summary>
        IntervalHour,
        /// <summary>間隔実行の間隔開始時刻</summary>
        StartTime,
        /// <summary>間隔実行の間隔終了時刻</summary>
        FinishTime,
        /// <summary>備考　データベースで「ドキュメントはブランク可」とあるが、privateで変更する</summary>
        Comment,
        /// <summary>最終実行時刻</summary>
        LastExecutionTime,
        /// <summary>動作用フラグ 1:新規追加/更新 0:登録済み</summary>
        ActionFlag
    }

    /// <summary>
    /// 送信先メールアドレス一覧の列インデックス
    /// </summary>
    public enum XmlSendMailAddressColIndex
    {
        /// <summary>送信先メールアドレス</summary>
        MailAddress
    }

    /// <summary>
    /// 実行区分
    /// </summary>
    public enum ExecutionType
    {
        /// <summary>即時実行</summary>
        Instancy,
        /// <summary>スケジュール実行</summary>
        Schedule
    }

    /// <summary>
    /// 間隔単位
    /// </summary>
    public enum Interval
    {
        /// <summary>時間</summary>
        Hour,
        /// <summary>日</summary>
        Day,
        /// <summary>週</summary>
        Week,
        /// <summary>月</summary>
        Month
    }

    /// <summary>
    /// 曜日
    /// </summary>
    public enum ScheduleDayOfWeek
    {
        /// <summary>日</summary>
        Sunday,
        /// <summary>月</summary>
        Monday,
        /// <summary>火</summary>
        Tuesday,
        /// <summary>水</summary>
        Wednesday,
        /// <summary>木</summary>
        Thursday,
        /// <summary>金</summary>
        Friday,
        /// <summary>土</summary>
        Saturday
    }

    /// <summary>
    /// 実行内容
    /// </summary>
    public enum OperationType
    {
        /// <summary>データベースのバックアップ</summary>
        DataBaseBackup,
        /// <summary>トランザクションログのバックアップ</summary>
        TransactionLog,
        /// <summary>インデックスの再構築</summary>
        RebuildIndex
    }

}

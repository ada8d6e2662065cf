namespace WelroVex.ManifestHandlers.ZaldelixMigrate
{
    /// <summary>
    /// CUIX文件存储结果的枚举
    /// </summary>
    public enum eCuixSave
    {
        /// <summary>
        /// Zero is the only success value.
        /// </summary>
        kComplete = 0,          // 文件已经存储成功
        kFileAlreadyExist,      // 文件已经存在了
        kAccessDenied,          // 没有访问文件所在目录的权限
        kInvalidPath,           // 文件路径不可用
        kNoDatabase,            // 数据库不存在
        kUnkownError            // 其他原因造成的失败
    }
}

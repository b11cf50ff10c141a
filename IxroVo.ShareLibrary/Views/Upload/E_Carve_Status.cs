namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// 分片上传状态（UploadCarveFileHandler 的 isLast 参数）
    /// </summary>
    public enum E_Carve_Status
    {
        上传中 = 0,
        上传完成 = 1
    }
}

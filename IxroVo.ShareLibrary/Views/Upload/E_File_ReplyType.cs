namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// 上传后服务器返回的文件（UploadCarveFileHandler 的 isRetainOrigianl 参数，图片传 1）
    /// </summary>
    public enum E_File_ReplyType
    {
        小图 = 1
    }
}

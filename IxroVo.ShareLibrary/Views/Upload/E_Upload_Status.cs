namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// 上传状态
    /// </summary>
    public enum E_Upload_Status
    {
        /// <summary>
        /// The declared order gives the values 0, 1 and 2; inserting a member shifts those that
        /// follow.
        /// </summary>
        未开始,
        上传中,
        上传完成,
        /// <summary>
        /// 转码中（视频上传前的 FFmpeg 转码）
        /// </summary>
        Transcoding
    }
}

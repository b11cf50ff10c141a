/*
 * Declares only the attachment value, 4, of the file-type codes.
 */
namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// 文件类型（FileModel.FileType：0-图片，1-视频，2-链接，4-附件）
    /// </summary>
    public enum E_File_Type
    {
        附件 = 4
    }
}

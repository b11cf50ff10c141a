namespace Quabetor.HttpRequest.Models.TeacherAttend
{
    /// <summary>
    /// 签到类型（AddTeacherSignModel.SignType：1 签到 2 签退）
    /// </summary>
    public enum E_Sign_Type
    {
        SignIn = 1,
        SignOut = 2
    }
}

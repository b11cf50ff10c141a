/*
 * Add-class outcomes: 0 failed, 1 succeeded, 2 duplicate name.
 */
namespace Quabetor.HttpRequest.Models.ClassInfo
{
    public enum E_AddClass_Status
    {
        添加失败 = 0,
        添加成功 = 1,
        名称重复 = 2
    }
}

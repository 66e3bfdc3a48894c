/*
 * Common shape for builders that hand out their finished object through Get.
 */
namespace Bat2.Module.Builders
{
    public interface IBuilder<out T> where T : new()
    {
        T Get();
    }
}

// 只在 using 中出现、脚本里没有用到其中任何类型的命名空间
namespace Game
{
}

namespace ApplicationManagment
{
}

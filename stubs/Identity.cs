// Plain stand-in for Volo.Abp.Identity.EntityFrameworkCore (not served here): the identity and
// sign-in module is not rebuilt; this empty module only lets the module that depends on it load.
using Volo.Abp.Modularity;

namespace Volo.Abp.Identity.EntityFrameworkCore
{
    public class AbpIdentityEntityFrameworkCoreModule : AbpModule
    {
    }
}

/*
 * A static constructor sets the default address and a new default Configuration once, before any
 * derived client is created; both constructors only forward to BaseApi.
 */
using Api.Common;

namespace Bat.Api.Client
{
    public abstract class CommonApi : BaseApi
    {
        static CommonApi()
        {
            Configuration.DefaultAddress = "https://api.scales.example/v1";
            Configuration.Default = new Configuration();
        }

        protected CommonApi(string basePath)
            : base(basePath)
        {
            // do nothing
        }

        protected CommonApi(Configuration configuration)
            : base(configuration)
        {
            // do nothing
        }
    }
}

using System.Collections.Generic;

namespace Api.Common.Helpers
{
    /// <summary>
    /// Query parameters (name and value) added to a list request, e.g. filters and paging.
    /// </summary>
    public class QueryParams : Dictionary<string, string>
    {
    }
}

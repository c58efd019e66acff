/*
 * Declares a callback that receives a Json.NET JObject.
 */
using Newtonsoft.Json.Linq;

namespace SeldaDex._0.ViewPages.WBModule.ViewModels
{
    public delegate void RequestEventHandler(JObject jObject);
}

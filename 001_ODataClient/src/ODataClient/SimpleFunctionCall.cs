/*
 * Defines two function-call classes that pass a name and context to their base constructors; the
 * abstract one yields null where an empty result is created.
 */
using System.Web.UI;
using System.Data.Common;
using System.Data.SqlTypes;
using EvdeFen.ODBCm.APIServer;
using Microsoft.VisualBasic;
namespace ODataClient
{
    internal sealed class SimpleFunctionCall : DMf
    {
        public SimpleFunctionCall(string name, Context context) : base(name, context)
        {
        }

        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        public static string ValueOfFunc = "VALUEOFFUNC";
    }
}

namespace ODataClient
{
    internal abstract class BaseFunctionCall : DMc, Context, Dtr
    {
        public BaseFunctionCall(string name, Context context) : base(name, context)
        {
        }

        protected override ColumnInfo CreateEmptyResult()
        {
            // No ColumnInfo is built, so callers receive null for an empty result.
            ColumnInfo result = null;
            return result;
        }

    }
}

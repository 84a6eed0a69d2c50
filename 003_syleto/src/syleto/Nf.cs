/*
 * Fixed key strings; NN.qr passes A and n to T when reading its table-name maximum and identifier
 * flag.
 */
using System.Data.Common;
namespace syleto
{
    class Nf
    {
        public static readonly string A = "TableNameMaxSize";

        public static readonly string W =
         "commandtimeout";


        public static readonly string s = "providername";

        public static readonly string u = "connectionstring";



        public static readonly string n = "identitycasesensitive";

    }
}

/*
 * Two parallel four-entry tables of short input/output type labels.
 */
namespace PrivoMex
{
    public class IOConst
    {
        public static string[] IONames = {"DI","AI","DQ","AQ"};
        public static string[] IOTypes = { "DI", "AI", "DO", "AO" };
    }
}

/*
 * Three overloads that each return a URL string; the later ones add an int t, then a cookie
 * string.
 */
namespace RENTEVIA.Abstract
{
    public interface ITaokoulinHelper
    {
        string GetUrlByTaokoulin(string Taokoulin);
        string GetUrlByTaokoulin(string Taokoulin, int t);
        string GetUrlByTaokoulin(string Taokoulin, int t, string cookie);
    }
}

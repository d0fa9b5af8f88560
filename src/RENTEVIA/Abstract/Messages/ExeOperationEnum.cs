/*
 * Data holders for an exe operation choice and a console page source string.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class TaobaoOpenOrDownLoad
    {
        public  TaobaoExeOperation exeOperation;
    }

    public class OpenTaobaoConsolePage
    {
        public string Source;
    }
}

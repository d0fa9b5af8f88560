/*
 * Dialog tip data: content text and a flag for whether to reopen.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class TipDialog
    {
        public string content;
        public bool needReopen;
    }
}

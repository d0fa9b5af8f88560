/*
 * Data holder wrapping one TaobaoExeStatusEnum value in a public field.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class TaobaoExeStatus
    {
        public TaobaoExeStatusEnum exeStatus;
    }
}

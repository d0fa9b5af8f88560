/*
 * An unchangeable category entry holding an id, a title and whether it may be chosen. The
 * constructor sets all three once, since the setters are private.
 */
namespace RENTEVIA.Abstract
{
    public class DouyinCategory
    {
        // 编号
        public string ID { get; private set; } = "";
        // 标题
        public string Title { get; private set; } = "";
        // 是否可以选择
        public bool CanChoose { get; private set; } = true;

        public DouyinCategory(string id, string title, bool can_choose) 
        {
            ID = id;
            Title = title;
            CanChoose = can_choose;
        }
    }
}

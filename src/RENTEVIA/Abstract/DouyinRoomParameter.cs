/*
 * Carries the parameters for creating a live room, with defaults filled in by the constructor.
 * Title, the thumbnail size and both category ids can be changed afterwards. The other members are
 * get-only auto-properties, so they keep the values the constructor gives them.
 */
namespace RENTEVIA.Abstract
{
    public class DouyinRoomParameter
    {
        public DouyinRoomParameter()
        {
            this.MultiResolution = true;
            this.Title = "我的直播间";
            // Numeric settings are held as strings, for example ThumbWidth "1920" and ThumbHeight
            // "1080".
            this.ThumbWidth =  "1920";
            this.ThumbHeight = "1080";
            this.Orientation =  "1";
            this.BaseCategory =  "416";
            this.Category = "1124";
            this.HasCommerceGoods = true;
            this.DisableLocationPermission = "0";
            this.PushStreamType = "3";
            this.AutoCover =  "1";
            this.ThirdParty = "1";
            this.GiftAuth =    "1";
            this.RecordScreen =  "1";
        }
        public bool MultiResolution { get; }
        public string Title { get; set; }
        public string ThumbWidth { get; set; }
        public string ThumbHeight { get; set; }
        public string Orientation { get; }
        public string BaseCategory { get; set; }
        public string Category { get; set; }
        public bool HasCommerceGoods { get; }
        public string DisableLocationPermission { get; }
        public string PushStreamType { get; }
        public string AutoCover { get; }
        public string ThirdParty { get; }
        public string GiftAuth { get; }
        public string RecordScreen { get; }



    }
}

/*
 * Public fields for VIP status: expiry time, remaining days and type.
 */
using System;

namespace RENTEVIA.Abstract
{
    public class VipInfo
    {
        public DateTime ExpireTime;
        public int RemainDays;
        public string VipType;
      }
}

/*
 * Describes a window view model seeded with all rooms, the room to edit and whether the edit is a
 * modification.
 */
using Calabash.Util;
using Calabash.UI.Common;
using System.Collections.Generic;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushPlatfromEdit : IWindowViewModel
    {
        void SetPlatform(IEnumerable<IMultiPushRoom> platForms, IMultiPushRoom platform, bool isModify = false);
    }
}

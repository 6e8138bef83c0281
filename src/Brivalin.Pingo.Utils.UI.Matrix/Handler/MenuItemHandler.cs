/*
 * Connects named toolbar items to their DevExpress bar items and applies menu settings to them.
 * Items are first registered under a key with Register. InitItems then copies caption, visibility,
 * colour, image and group start from each MatrixMenuItem whose name matches a key, and stores that
 * item so SetItemsText can reapply captions later. BarLinkByName returns a registered item's link,
 * or null.
 */
using System.Collections.Generic;
using Brivalin.Pingo.Utils.UI.Matrix.Object;
using DevExpress.XtraBars;

namespace Brivalin.Pingo.Utils.UI.Matrix.Handler

{
    public class MenuItemHandler
    {
        public const string NAME_LABEL = "nameLabel";
        public const string REFRESH_BUTTON = "refreshButton";
        public const string EXPORT_BUTTON = "exportButton";
        public const string TEMPLATE_MENU = "templateMenu";
        public const string STYLE_MENU = "styleMenu";
        public const string POPUP_BUTTON = "popupButton";
        public const string THEFIRST200_BUTTON = "theFirst200Button";

        /// <summary>
        /// Registered bar items by key; filled only by Register and kept across Clear.
        /// </summary>
        private Dictionary<string, TempBarItem> barItemDic = null;
        /// <summary>
        /// Menu settings applied by InitItems, keyed by item name and read back by SetItemsText.
        /// </summary>
        private Dictionary<string, MatrixMenuItem> mmiDic = null;
        public MenuItemHandler()
        {
            barItemDic = new Dictionary<string, TempBarItem>();
            mmiDic = new Dictionary<string, MatrixMenuItem>();
        }

        /// <summary>
        /// Empties only the applied settings while registrations stay, so InitItems can run again
        /// but registering an existing key again throws.
        /// </summary>
        public void Clear()
        {
            mmiDic.Clear();
        }
        internal BarItemLink BarLinkByName(string name)
        {
            if (barItemDic.ContainsKey(name))
            {
                return barItemDic[name].linkInfo.Link;
            }
            return null;
        }
        /// <summary>
        /// Dictionary.Add throws on a key that is already registered.
        /// </summary>
        internal void Register(string key, BarItem barItem, LinkPersistInfo link)
        {
            barItemDic.Add(key, new TempBarItem(barItem, link));
        }
        internal void InitItems(List<MatrixMenuItem> list)
        {
            foreach (MatrixMenuItem mmi in list)
            {
                // A menu item whose name has no registered bar item is skipped and not stored.
                if (barItemDic.ContainsKey(mmi.Name))
                {
                    TempBarItem tbi = barItemDic[mmi.Name];
                    tbi.barItem.Caption = mmi.DisplayName;
                    if (mmi.Visible)
                    {
                        tbi.barItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                    }
                    else
                    {
                        tbi.barItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    }
                    // Only ever turns the text red; a false value leaves the current colour as it
                    // is.
                    if (mmi.Color)
                    {
                        tbi.barItem.Appearance.ForeColor = System.Drawing.Color.Red;
                    }
                    tbi.barItem.ImageIndex = mmi.ImageIndex;
                    tbi.linkInfo.BeginGroup = mmi.BeginGroup;
                    // Throws on a name already stored, whether repeated in the list or left by an
                    // earlier call without Clear, after this item's settings were already applied.
                    mmiDic.Add(mmi.Name, mmi);
                }
            }
        }
        /// <summary>
        /// Reapplies only captions, leaving visibility, colour, image and grouping untouched.
        /// </summary>
        internal void SetItemsText()
        {
            foreach (string key in mmiDic.Keys)
            {
                if (barItemDic.ContainsKey(key))
                {
                    barItemDic[key].barItem.Caption = mmiDic[key].DisplayName; 
                }
            }
        }
    }
    /// <summary>
    /// Holds a bar item together with the link info whose BeginGroup InitItems sets.
    /// </summary>
    internal class TempBarItem
    {
        internal BarItem barItem = null;
        internal LinkPersistInfo linkInfo = null;
        public TempBarItem(BarItem item, LinkPersistInfo info)
        {
            this.barItem = item;
            this.linkInfo = info;
        }
    }
}

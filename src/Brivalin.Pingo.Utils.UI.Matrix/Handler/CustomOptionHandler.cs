/*
 * Plugs a matrix's optional customisation into its toolbar and image list. InitCustomOption
 * appends the option's icons to the shared image collection and inserts its bar items into the
 * toolbar ahead of the template menu link. It then asks the option to register its operations. The
 * links and persist-info entries it creates are kept in two lists, so Clear can remove exactly
 * those, dispose the option, and cut the image collection back to its size before the custom
 * icons. Clear works on whatever the latest InitCustomOption call recorded.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars;

namespace Brivalin.Pingo.Utils.UI.Matrix.Handler
{
    public class CustomOptionHandler
    {
        private Matrix matrix;
        /// <summary>
        /// Image count before the custom icons were appended. It is both the offset added to custom
        /// item image indexes and the size Clear truncates back to.
        /// </summary>
        private int originIconCount;
        List<BarItemLink> linkList;
        List<LinkPersistInfo> infoList;
        public CustomOptionHandler(Matrix m)
        {
            this.matrix = m;
            this.originIconCount = m.ImageCollection.Images.Count;
            this.linkList = new List<BarItemLink>();
            this.infoList = new List<LinkPersistInfo>();
        }
        internal void InitCustomOption()
        {
            // Emptied first so that a repeated init does not keep links from an earlier run that
            // Clear would then try to remove again.
            linkList.Clear();
            infoList.Clear();
            if (this.matrix.MatrixObject.Option != null)
            {
                this.matrix.MatrixObject.Option.Matrix = this.matrix;
                //registor icons
                if (this.matrix.MatrixObject.Option.Icons != null)
                {
                    // Recaptured here so the offset matches the current end of the list. For
                    // example, with 10 existing images, an item with ImageIndex 2 becomes 12, the
                    // third custom icon.
                    this.originIconCount = this.matrix.ImageCollection.Images.Count;
                    foreach (System.Drawing.Image image in this.matrix.MatrixObject.Option.Icons)
                    {
                        this.matrix.ImageCollection.Images.Add(image);
                    }
                }
                //registor bar items
                if (this.matrix.MatrixObject.Option.CustomBarItems != null)
                {
                    BarItemLink blk = this.matrix.MenuItemHandler.BarLinkByName(MenuItemHandler.TEMPLATE_MENU);
                    int firstIndex = 0;
                    foreach (BarItem item in this.matrix.MatrixObject.Option.CustomBarItems)
                    {
                        this.matrix.BarManager.Items.Add(item);
                        // Each item goes in before the template link, so successive items keep
                        // their option order ahead of it.
                        BarItemLink link = this.matrix.ToolBar.ItemLinks.Insert(blk, item);
                        linkList.Add(link);
                        // -1 means no image, so it is left unshifted.
                        if (item.ImageIndex != -1)
                        {
                            item.ImageIndex += this.originIconCount;
                        }
                        // The persist info is found at the link's position in ItemLinks, which
                        // assumes both collections share indexes.
                        int index = this.matrix.ToolBar.ItemLinks.IndexOf(link);
                        infoList.Add(this.matrix.ToolBar.LinksPersistInfo[index]);
                        // Only the first custom item starts a group, which puts a separator before
                        // the whole custom block.
                        if (firstIndex == 0)
                        {
                            this.matrix.ToolBar.LinksPersistInfo[index].BeginGroup = true;
                        }
                        firstIndex++;
                    }
                }
                //registor operations
                this.matrix.MatrixObject.Option.RegistorOperation();
            }
        }
        internal void Clear()
        {
            if (this.matrix.MatrixObject.Option != null)
            {
                // Diagnostic console output of the link and persist-info counts.
                Console.WriteLine(this.matrix.ToolBar.ItemLinks.Count.ToString() + ":" + this.matrix.ToolBar.LinksPersistInfo.Count.ToString());
                foreach (LinkPersistInfo info in this.infoList)
                {
                    this.matrix.ToolBar.LinksPersistInfo.Remove(info);
                    info.Link.Dispose();
                    Console.WriteLine("dispose item: " + info.Item.Caption);
                }
                this.matrix.MatrixObject.Option.Dispose();
            }
            // Removes from the end until the recorded count is reached; this runs even when no
            // option is set.
            while (this.matrix.ImageCollection.Images.Count > this.originIconCount)
            {
                this.matrix.ImageCollection.Images.RemoveAt(this.matrix.ImageCollection.Images.Count - 1);
            }
        }
    }
}

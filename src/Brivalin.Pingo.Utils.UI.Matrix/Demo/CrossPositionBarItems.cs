/*
 * Builds one bar button captioned "Popup" and the image collection it takes its picture from, and
 * hands both out for a bar host to use. ImageIndex 0 refers to the single blank 16×16 bitmap added
 * first, which is the image at index 0 of the Images exposed here. Dispose frees the button and
 * the collection together.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using System.Drawing;

namespace Brivalin.Pingo.Utils.UI.Matrix.Demo
{
    public class CrossPositionBarItems
    {
        private BarButtonItem popupButton;
        private ImageCollection imageCollection;

        public CrossPositionBarItems()
        {
            imageCollection = new ImageCollection();
            //popup icon (blank placeholder art)
            imageCollection.Images.Add(new Bitmap(16, 16));

            popupButton = new BarButtonItem();
            popupButton.Caption = "Popup";
            popupButton.Name = "cpPopupButton";
            popupButton.ImageIndex = 0;
        }

        public BarButtonItem PopupButton
        {
            get { return popupButton; }
        }

        public Images Images
        {
            get { return imageCollection.Images; }
        }

        public BarItem[] BarItems
        {
            // Each read builds a new one-element array around the same button instance.
            get { return new BarItem[] { popupButton }; }
        }

        public void Dispose()
        {
            popupButton.Dispose();
            imageCollection.Dispose();
        }
    }
}

// Stand-in for DevExpress.Utils ImageCollection, Images and ImageCollectionStreamer: a list of images;
// the streamer comes from a resx string (a count or a list of names) as blank 16x16 placeholder images.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace DevExpress.Utils
{
    public class Images : Collection<Image>
    {
        public event EventHandler Changed;

        // Nothing reads the names.
        public void SetKeyName(int index, string name)
        {
        }

        protected override void InsertItem(int index, Image item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void SetItem(int index, Image item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            EventHandler h = Changed;
            if (h != null)
                h(this, EventArgs.Empty);
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        private ImageCollectionStreamer imageStream;

        public ImageCollection()
        {
            Images = new Images();
        }

        public ImageCollection(IContainer container) : this()
        {
            container.Add(this);
        }

        public Images Images { get; private set; }

        // Setting the stream replaces the images with the stream's ones.
        public ImageCollectionStreamer ImageStream
        {
            get { return imageStream; }
            set
            {
                imageStream = value;
                Images.Clear();
                if (value != null)
                {
                    foreach (Image image in value.Images)
                        Images.Add(image);
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    [TypeConverter(typeof(ImageCollectionStreamerConverter))]
    public class ImageCollectionStreamer
    {
        public ImageCollectionStreamer()
        {
            Images = new List<Image>();
        }

        public List<Image> Images { get; private set; }
    }

    // "8" gives eight blank images; "a.png,b.png" gives one blank image per name.
    public class ImageCollectionStreamerConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            // Unlike the library's streamer, which restores the stored images, only a count comes
            // from the text here: "3" gives three blank bitmaps, a negative number gives none, and
            // "a, ,b" gives two, because the blank entry is skipped after trimming.
            ImageCollectionStreamer streamer = new ImageCollectionStreamer();
            int count;
            if (int.TryParse(text.Trim(), out count))
            {
                for (int i = 0; i < count; i++)
                    streamer.Images.Add(new Bitmap(16, 16));
            }
            else
            {
                foreach (string name in text.Split(new char[] { ',', ';', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (name.Trim().Length > 0)
                        streamer.Images.Add(new Bitmap(16, 16));
                }
            }
            return streamer;
        }
    }
}
